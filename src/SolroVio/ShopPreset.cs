namespace SolroVio
{
    /// <summary>
    /// One shop row giving its name and text.
    /// </summary>
    public class ShopPreset : Preset<ShopPreset>
    {
		public string name;
		public string introduction;
    }
}
