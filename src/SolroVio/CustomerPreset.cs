/*
 * Customer rows; the row count sizes SaveSystem.ClickCountData, one slot per customer ID.
 */
namespace SolroVio
{
    public class CustomerPreset : Preset<CustomerPreset>
    {
        public string name;
        public string introduction;
        public string type;
        public string path;
        public int level;
        public int money;
        public int exp;
    }
}
