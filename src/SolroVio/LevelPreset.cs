/*
 * exp is the total AddExp needs to finish the level whose ID matches.
 */
namespace SolroVio
{
    public class LevelPreset : Preset<LevelPreset>
    {
        public int exp;
    }
}
