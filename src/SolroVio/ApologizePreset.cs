/*
 * Apology level rows; SaveSystem compares ApologizeCount against each row's time.
 */
namespace SolroVio
{
    public class ApologizePreset : Preset<ApologizePreset>
    {
        public string title;
        public int time;
    }
}
