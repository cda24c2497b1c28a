/*
 * Boss customer rows; the row count sizes SaveSystem.DefeatCountData, with each slot using ID
 * index+1.
 */
namespace SolroVio
{
    public class BossCustomersPreset : Preset<BossCustomersPreset>
    {
        public string name;
        public string introduction;
        public string imagePath;
        public string injuredPath;
        public string convincePath;
        public int level;
        public int outHp;
        public int talkHp;
        public int reward;
        public int Event;
    }
}
