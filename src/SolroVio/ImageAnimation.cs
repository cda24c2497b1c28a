/*
 * Cycles an Image's sprite through the sprites array, one step per ChangeImage call, wrapping to
 * the start after the last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class ImageAnimation : MonoBehaviour
    {
        public Sprite[] sprites;

        Image renderer;

        int index;

        void Start()
        {
            // Imageを取得する
            this.renderer = GetComponent<Image>();
        }

        /// <summary>
        /// 次の画像に切り替えて画像を表示します
        /// </summary>
        public void ChangeImage()
        {
            // index is advanced before use, so the first call shows sprites[1].
            index = (index + 1) % sprites.Length;
            renderer.sprite = sprites[index];
        }
    }
}
