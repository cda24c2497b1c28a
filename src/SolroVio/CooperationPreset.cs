/*
 * Cooperation rows; each one gets a CooperationData save slot with ID index+1.
 */
namespace SolroVio
{
    public class CooperationPreset : Preset<CooperationPreset>
    {
		public string name;
        public string introduction;
		public string image;
		public string url;
	}
}
