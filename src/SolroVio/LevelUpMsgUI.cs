using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// A short banner with the new level, shown over the café on each player level-up. It pops in,
    /// stays for a moment and hides itself; the level-up dialog is opened by SaveSystem.LevelUp.
    /// </summary>
    public class LevelUpMsgUI : IUserInterface
    {
        private const float POP_SEC = 0.3f;
        private const float STAY_SEC = 1.5f;

        private Transform group;
        private Text levelText;

        private Action onPlayerLevelUp;

        public LevelUpMsgUI() { }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("LevelUpMsgUI").gameObject;
            group = rootUI.transform.Find("UIGroup");
            levelText = group.Find("LevelText").GetComponent<Text>();

            onPlayerLevelUp = ShowLevelUp;
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerLevelUp.Register(onPlayerLevelUp);

            Hide(false);
        }

        public override void Release()
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.PlayerLevelUp.Remove(onPlayerLevelUp);
        }

        private void ShowLevelUp()
        {
            int level = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            levelText.text = string.Format(ConstData.LEVEL_TEXT, level.ToString());

            Show(true, false);

            // Grows from half size, then holds at full size before hiding.
            group.localScale = Vector3.one * 0.5f;
            group.DOScale(Vector3.one, POP_SEC).OnComplete(() =>
            {
                group.DOScale(Vector3.one, STAY_SEC).OnComplete(() => Hide(false));
            });
        }
    }
}
