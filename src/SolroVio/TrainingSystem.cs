/*
 * Supplies attack values read from the preset tables at the player's saved HP and Eloquence
 * levels; the Eloquence value also adds EloquenceAtkBuff, which Initialize resets to 0.
 */
namespace SolroVio
{
    public class TrainingSystem : IGameSystem
    {
        // 告白バフ用 この値がAddされる
        // 告白一定時間アタック向上 ダメージ変動
        public int EloquenceAtkBuff { get; set; }

        public TrainingSystem() { }

        public void Initialize()
        {
            // 告白バフ用 この値がAddされる
            // 告白一定時間アタック向上 ダメージ変動
            EloquenceAtkBuff = 0;
        }

        public void Release()
        {

        }

        public int GetHpDamage()
        {
            int lv = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;
            return Preset<HPPreset>.Find(lv).atk;
        }

        public int GetEloquenceDamage()
        {
            int lv = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;
            int atk = Preset<EloquencePreset>.Find(lv).atk;

            // For example, a preset atk of 12 with a buff of 5 returns 17.
            return atk + EloquenceAtkBuff;
        }
    }
}
