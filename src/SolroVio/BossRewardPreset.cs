/*
 * Preset row holding money, exp and love amounts for success and failure.
 */
namespace SolroVio
{
    public class BossRewardPreset : Preset<BossRewardPreset>
    {
        public int successMoney;
        public int successExp;
        public int successLove;
        public int failMoney;
        public int failExp;
        public int failLove;
    }
}
