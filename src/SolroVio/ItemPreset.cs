/*
 * Preset row holding an item's name, introduction and use count.
 */
namespace SolroVio
{
    public class ItemPreset : Preset<ItemPreset>
    {
		public string name;
		public string introduction;
        public int useCount;
	}
}
