/*
 * Preset row holding thumbnail, image and condition text for one entry.
 */
namespace SolroVio
{
    public class AppreciationPreset : Preset<AppreciationPreset>
    {
		public string thumbnail;
		public string image;
		public string condition;
	}
}
