/*
 * Preset row holding a title, a level and a talk name.
 */
namespace SolroVio
{
    public class StoryPreset : Preset<StoryPreset>
    {
        public string title;
        public int level;
        public string talkname;
    }
}
