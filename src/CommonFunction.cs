/*
 * Declares the screen states the UI switches between and the kinds of mini game.
 */
using UnityEngine;

public enum UIState
{
    /// <summary>
    /// Because eNull is 0, an unassigned UIState reads as eNull.
    /// </summary>
    eNull = 0,
    eCharacterUI = 1,
    eAnimationUI = 2,
    eClerkUI = 3,
    eDecorateUI = 4,
    eGalleryUI = 5,
    eOptionUI = 6,
    ePersonalUI = 7,
    eShopUI = 8,
    eBossAppearUI = 9,
    eCustomerPKUI = 10,
    eLottery = 11,
    eAchievement = 12
}

public enum MiniGameType
{
    Apologize,
    Touch,
    TouchPlus       //몬스터는 1번 체력제한 걸리게 추가
}
