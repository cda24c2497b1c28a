 /*
  * Layout rows; the row count sizes SaveSystem.DecorationData, with each slot using ID index+1.
  * The forbidden arrays list customer and boss IDs for that layout.
  */
 namespace SolroVio
{
    public class LayoutPreset : Preset<LayoutPreset>
    {
        public string name;
        public string introduction;
        public string effect;
        public int money;
        public string path;
        public int playerLevel;
        public int physical;
        public int eloquence;
        public int excuse;
        public string clickCount;
        public int[] forbiddenCustomerIDs;
        public int[] forbiddenBossIDs;
    }
}
