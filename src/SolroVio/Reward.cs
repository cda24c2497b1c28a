/*
 * Holds an amount of money, experience and love; each constructor argument defaults to zero, so
 * new Reward() gives nothing.
 */
namespace SolroVio
{
    public class Reward
    {
        public int money;
        public int exp;
        public int love;

        public Reward(int setMoney = 0, int setExp = 0, int setLove = 0)
        {
            money = setMoney;
            exp = setExp;
            love = setLove;
        }
    }
}
