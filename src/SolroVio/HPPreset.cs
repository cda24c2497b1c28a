/*
 * Preset row holding a time, a money cost and an attack value.
 */
namespace SolroVio
{
    public class HPPreset : Preset<HPPreset>
    {
        public int time;
        public int money;
        public int atk;
    }
}
