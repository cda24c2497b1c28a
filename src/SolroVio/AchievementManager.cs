/*
 * Declares the kinds of reward, achievement task, training and login check, plus a delegate type
 * for checks that take nothing and return bool.
 */
using UnityEngine;

namespace SolroVio
{
    public enum RewardType
    {
        /// <summary>
        /// As the first member, Null is 0, so an unset RewardType reads as Null.
        /// </summary>
        Null,
        Exp_Small,
        Exp_Large,
        CoffeeBean,
        Kanban,
        Cake,
        Exp,
        CatCoin,
        MiddleMoney,
        BigMoney
    }

    public delegate bool TaskCheck();

    public enum AchievementTask
    {
        Null, Login, Click,
        Defeat, Power, Eloquence, Apologize,
        CustomerCollection, ClerkCollection, BossCollection, DecorationCollection,
        ExploreEasterEgg, CareForUs
    }

    public enum TrainingType { Null, Power, Eloquence, Apologize }
    public enum CheckLoginMode { Online, Offline }
}
