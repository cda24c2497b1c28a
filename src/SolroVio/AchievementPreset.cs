/*
 * Preset row for achievements; its row count sizes SaveSystem.AchievementData.
 */
namespace SolroVio
{
    public class AchievementPreset : Preset<AchievementPreset>
    {
        public string name;
        public string task;
        public int taskArg;
        public string reward;
        public int rewardArg;
        public string note;
    }
}
