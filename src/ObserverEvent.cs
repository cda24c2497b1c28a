/*
 * Groups the game's event channels as one ActionObserver per event, so publishers call Notify on a
 * named field and listeners attach to the same instance. IAPManager reaches it through
 * MainManager's observerEvent to show and hide the loading UI and to refresh the shop UI.
 */
using SolroVio;

public class ObserverEvent
{
    /// <summary>
    /// Each field is readonly and created with the object, so a subscription made on a field cannot
    /// be lost by swapping in a new observer.
    /// </summary>
    public readonly ActionObserver BossAppear = new ActionObserver();
    public readonly ActionObserver BossTalkBefore = new ActionObserver();
    public readonly ActionObserver BossHpPK = new ActionObserver();
    public readonly ActionObserver BossIntPK = new ActionObserver();
    public readonly ActionObserver BossIntRandomPoint = new ActionObserver();
    public readonly ActionObserver BossIntClickPoint = new ActionObserver();
    public readonly ActionObserver BossApologizePK = new ActionObserver();
    public readonly ActionObserver BossTalkAfter = new ActionObserver();
    public readonly ActionObserver BossPkReward = new ActionObserver();
    public readonly ActionObserver BossPkEnd = new ActionObserver();

    public readonly ActionObserver MoneyUpdate = new ActionObserver();

    public readonly ActionObserver PlayerExpUp = new ActionObserver();
    public readonly ActionObserver PlayerLevelUp = new ActionObserver();


    public readonly ActionObserver ClickCustomer = new ActionObserver();

    public readonly ActionObserver ClickCarton = new ActionObserver();
    public readonly ActionObserver OpenCarton = new ActionObserver();

    public readonly ActionObserver ClickShibaInu = new ActionObserver();

    public readonly ActionObserver ChangeDecoration = new ActionObserver();
    public readonly ActionObserver PurchaseDecoration = new ActionObserver();

    public readonly ActionObserver ChangeClerk = new ActionObserver();
    public readonly ActionObserver PurchaseClerk = new ActionObserver();

    public readonly ActionObserver CatMoneyUpdate = new ActionObserver();
    /// <summary>
    /// IAPManager notifies this after a one-time product is saved, so the shop can redraw its owned
    /// state.
    /// </summary>
    public readonly ActionObserver ShowShopUI = new ActionObserver();
    public readonly ActionObserver ShowAds = new ActionObserver();

    public readonly ActionObserver AdsCusAddStart = new ActionObserver();
    public readonly ActionObserver AdsCusAddEnd = new ActionObserver();
    public readonly ActionObserver ChangeCloth = new ActionObserver();

    public readonly ActionObserver KanbanEffectStart = new ActionObserver();
    public readonly ActionObserver KanbanEffectEnd = new ActionObserver();

    /// <summary>
    /// IAPManager notifies LoadUIShow when a purchase starts and LoadUIHide on each purchase result
    /// or early failure, so listeners should treat the two as a pair.
    /// </summary>
    public readonly ActionObserver LoadUIShow = new ActionObserver();
    public readonly ActionObserver LoadUIHide = new ActionObserver();

    public readonly ActionObserver AdsTraining = new ActionObserver();
}
