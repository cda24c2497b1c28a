/*
 * Shows the current clerk portrait, a voice button and a dialogue frame. Initialize resolves the
 * child objects, then reads the saved clerk ID and cloth index. It gets the clerk from
 * TutorialManager's Factory, applies it through ChangeClerk and hides the screen. ChangeClerk is
 * the only path that sets CurrentClerk, and it also writes the cloth index to save data, so
 * readers of CurrentClerk or NowClerkClothIndex see what is on screen. The remaining methods only
 * change the frame text, the frame's visibility or the portrait sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace SolroVio.Tutorial
{
    public class CharacterUI : IUserInterface
    {
        #region Field

        private Image clerkImage;
        private Button voiceButton;
        private GameObject frame;           //對話框
        private Text frameText;             //框的內容
        private float frameDisplayTime;     //框的顯示時間
        private Sprite currentSprite;       //目前的圖片
        private Queue<System.Action> dialogueBuffer =
            new Queue<System.Action>();     //對話緩衝池

        #endregion
        #region Property

        /// <summary>
        /// ClerkUI reads this to decide whether its apply button is shown. It stays null until
        /// ChangeClerk receives a non-null clerk.
        /// </summary>
        public Clerk CurrentClerk { get; private set; }         //目前造型
        #endregion

        public CharacterUI() { }

        #region Override

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("CharacterUI").gameObject;

            clerkImage = rootUI.transform.Find("ClerkImage").GetComponent<Image>();
            // VoiceBtn is a child of ClerkImage, so it is looked up under the image and not under
            // rootUI.
            voiceButton = clerkImage.transform.Find("VoiceBtn").GetComponent<Button>();
            frame = rootUI.transform.Find("Frame").gameObject;
            frameText = frame.transform.Find("Text").GetComponent<Text>();

            //讀取目前店員數據
            LoadPlayerData();

            //初始化關閉
            Hide(false);
        }

        public override void Release()
        {
        }

        public override void Update()
        {
            if (!IsVisible()) return;
        }

        #endregion
        #region CharacterMethod

        //讀取目前的店員類型（初始狀態）
        void LoadPlayerData()
        {
            // Runs from Initialize after the components are resolved, because ChangeClerk writes
            // to clerkImage.
            var id = GameManager.GetInstance().SaveSystem.playerData.NowClerkID;
            var nowClerk = TutorialManager.GetInstance().Factory.GetClerk(id);
            int clothIndex = GameManager.GetInstance().SaveSystem.playerData.NowClerkClothIndex;
            ChangeClerk(nowClerk, clothIndex);
        }

        //更改店員造型
        public void ChangeClerk(Clerk clerk, int clothIndex)
        {
            // A null clerk leaves everything unchanged, including the saved cloth index.
            if (clerk == null) return;

            CurrentClerk = clerk;
            // The index is saved before the sprite is read. clothIndex must be a valid index into
            // Data.Sprites, or the indexer throws after the save has already happened.
            GameManager.GetInstance().SaveSystem.playerData.NowClerkClothIndex = clothIndex;
            GameManager.GetInstance().SaveSystem.playerData.SaveClerkClothIndex();
            clerkImage.sprite = CurrentClerk.Data.Sprites[clothIndex];
            // Keeps the outfit sprite, because SetExpression may later replace clerkImage.sprite.
            currentSprite = clerkImage.sprite;
            // Resizes the RectTransform to the sprite's pixel size, since outfits can differ in
            // size.
            clerkImage.SetNativeSize();
        }

        //顯示文字
        public void DisplayTalk(string text)
        {
            frameText.text = text;
        }

        //關閉或打開文字框
        public void SetActiveTalk(bool active)
        {
            frame.SetActive(active);
        }


        //設定表情圖片
        public void SetExpression(Sprite sprite)
        {
            // SetNativeSize is not called here, so an expression sprite is drawn at the size of
            // the current outfit.
            clerkImage.sprite = sprite;
        }
        #endregion
    }
}   
