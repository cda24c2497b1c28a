/*
 * Preset row for one clerk: display text, image paths, price, talk lines with matching image and
 * sound names, outfit change values and skill settings. SaveSystem sizes clerksData from the row
 * count.
 */
namespace SolroVio
{
    public class ClerkPreset : Preset<ClerkPreset>
    {
        public string title;
        public string name;
        public string introduction;
        public string cv;
        public string[] imagePathes;
        public int money;
        public string startTalk;
        public string startTalkSe;
        public string[] timeTalk;
        public string[] timeTalkImage;
        public string[] timeTalkSe;
        public string[] talk;
        public string[] talkImage;
        public string[] talkSe;

		/// <summary>
		/// The fields ending in _2 have the same shapes as the talk fields above them.
		/// </summary>
		public string startTalk_2;
		public string startTalkSe_2;
		public string[] timeTalk_2;
		public string[] timeTalkImage_2;
		public string[] timeTalkSe_2;
		public string[] talk_2;
		public string[] talkImage_2;
		public string[] talkSe_2;
		public int clothesChange;
        public int clothCatMoney;
        public string skillType;
        public int[] skillArgs;
        public string skillDescription;
    }
}
