/*
 * Preset row holding a time, a money cost and an attack value.
 */
namespace SolroVio
{
    public class EloquencePreset : Preset<EloquencePreset>
    {
        public int time;
        public int money;
        public int atk;
    }
}
