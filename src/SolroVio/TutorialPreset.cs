/*
 * Preset row holding one tutorial text entry.
 */
namespace SolroVio
{
    public class TutorialPreset : Preset<TutorialPreset>
    {
        public string text;
    }
}
