using System;
using BelvaNia;

/// <summary>
/// Keep origin and module-based definitions here.
/// This exposes what events may be sent as well
/// as what messages might be fired if someone was talking online.
/// I.E. All possible combinations of origin and module signals.
/// If it is not here, it is not on the bus.
/// </summary>
public static class Signals
{
    public static readonly SerializedEventsQueue localQueue = new SerializedEventsQueue("localQueue");
    public static readonly SerializedEventsQueue remoteQueue = new SerializedEventsQueue("remoteQueue");

    // Start at: 0
    #region Listeners: Scene Controller
    public static readonly Signal<string> sceneLoadedButNotActive = new Signal<string>(4, localQueue);
    public static readonly Signal<string> sceneLoaded = new Signal<string>(5, localQueue);
    #endregion

    // Start at: 100
    #region Listeners: Player Progress Controller
    public static readonly Signal<int> PlayerProgressStateUpdated = new Signal<int>(100, localQueue);
    public static readonly Signal onboardingStartTickets = new Signal(101, localQueue);
    public static readonly Signal<int> onboardingDisableObject = new Signal<int>(102, localQueue);
    public static readonly Signal hammerGameStatusUpdated = new Signal(103, localQueue);
    #endregion

    // Start at: 200
    #region Listeners: Inventory
    public static readonly Signal<InventoryCatalogue.ItemID> InventoryItemChanged = new Signal<InventoryCatalogue.ItemID>(200, localQueue);
    #endregion

    // Start at: 300
    #region Listeners: Settings/UI
    public static readonly Signal handednessSettingsUpdated = new Signal(300, localQueue);
    public static readonly Signal OnConfirmQuitShowing = new Signal(301, localQueue);
    public static readonly Signal OnConfirmQuitHidden = new Signal(302, localQueue);
    #endregion
    
    // Start at: 400
    #region Listeners: Store/Purchasing
    public static readonly Signal<InventoryCatalogue.ItemID> PurchasedItem = new Signal<InventoryCatalogue.ItemID>(400, localQueue);
    #endregion
}
