namespace SolroVio {
    /// <summary>
    /// The apology option of a boss encounter. It runs as an IMiniGame so the end, talk and
    /// reward steps can branch on its type, but nothing is played: it ends on its first update
    /// and is never a win, so it counts no defeat.
    /// </summary>
    public class ApologizeGame : IMiniGame {

        public ApologizeGame() {
            Initialize();
        }

        public override void Initialize() {
            type = MiniGameType.Apologize;
        }

        public override void Update() {
            isEnd = true;
        }

        public override void Release() {
        }
    }
}
