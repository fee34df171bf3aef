/*
 * Shows the offer boards for one level pack and a fixed bundle, with store prices, or a network
 * board when the purchaser is not initialized, and turns clicks into purchases or cancellation.
 * The enabled flag means an offer is open: Awake clears it, PackPurchase sets it and
 * PackBoardsHide clears it again. Closing always runs the caller's onCancel, which is invoked for
 * the close button, a click on nothing, the app button and a purchase of either offered item.
 */
using UnityEngine;
using UnityEngine.UI;
using EvbeDex;

public class PackPurchaseBoardDisplay : SingleInstanceBehavior<PackPurchaseBoardDisplay>
{
  
  UIBoard uniGameLevelPackUI;
  UIBoard bundleGameLevelPackUI;
  UIBoard networkIssuesUI;

  System.Action onCancel;
  InventoryCatalogue.ItemID unigamePackID;

  ControllerPointer controllerPointer;

  Text priceTagUni;
  Text priceTagBunle;
  bool IsPurchaserInitialzied;

  public override void Awake() {
    base.Awake();
    uniGameLevelPackUI = Find.ComponentOnChild<UIBoard>(this, "BuyUniGameLevelPackBoardPosOffset/BuyUniGameLevelPackBoard");
    bundleGameLevelPackUI = Find.ComponentOnChild<UIBoard>(this, "BuyBundlePackBoardPosOffset/BuyBundlePackBoard");
    networkIssuesUI = Find.ComponentOnChild<UIBoard>(this, "NetworkBoardPosOffset/NetworkBoard");
    priceTagUni = Find.ComponentOnChild<Text>(this, "BuyUniGameLevelPackBoardPosOffset/BuyUniGameLevelPackBoard/Price Tag Root/Price Tag/Visuals/Canvas/Price Tag Label");
    priceTagBunle = Find.ComponentOnChild<Text>(this, "BuyBundlePackBoardPosOffset/BuyBundlePackBoard/Price Tag Root/Price Tag/Visuals/Canvas/Price Tag Label");
    // Starting disabled keeps Update from running and lets the back-button check pass until an
    // offer opens.
    this.enabled = false;
    // Subscribed here rather than on enable, so purchase signals arrive even while no offer is
    // open.
    Signals.PurchasedItem.Dispatched += OnPurchasedItem;
  }

  // Returns whether to use the back button
  bool isBackButtonEnabled() {
    // Start adds this to MinigameUI's isBackButtonEnabled. Because any false result there disables
    // the back button, MinigameUI ignores it for quitting while an offer is open.
    return !this.enabled;
  }

  void Start() {
    
    controllerPointer = SingleInstanceBehavior<ControllerPointer>.Instance;
    MinigameUI minigameUI = SingleInstanceBehavior<MinigameUI>.GetInstance();
    if (minigameUI) {
      SingleInstanceBehavior<MinigameUI>.Instance.isBackButtonEnabled += isBackButtonEnabled;
    }

    // Prices are filled in once, at Start.
    UpdatedStatus();
    GarteTro.Instance.AddInputEventListener(GarteTro.Button.App, 3, OnAppButtonPressed);
  }

  void UpdatedStatus()
  {
    Purchaser purchaser = Purchaser.Instance;
    string unigamePackPrice = purchaser.GetItemPrice(unigamePackID);
    string bundlePrice = purchaser.GetItemPrice(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle);
    priceTagUni.text = unigamePackPrice;
    priceTagBunle.text = bundlePrice;
  }

    void CheckPurchaseInitialization()
  {
    Purchaser purchaser = Purchaser.Instance;
    IsPurchaserInitialzied = purchaser.IsInitialized();
  }

  public void PackBoardsShow() {
    CheckPurchaseInitialization();
    // An uninitialized purchaser shows only the network board. PackBoardsHide hides all three
    // boards, so both cases close the same way.
    if (IsPurchaserInitialzied) {
      uniGameLevelPackUI.Show();
      bundleGameLevelPackUI.Show();
    }

    else {
      networkIssuesUI.Show();
    }
  }

  public void PackBoardsHide()
  {
     EvbeDex.Tracking.Track("rg_present_offer_close")
       .AddParameter("item_id",  unigamePackID.ToString())
       .AddParameter("item_category", ItemCatalogue.GetCategory(unigamePackID).ToString()).Submit();
    uniGameLevelPackUI.Hide();
    bundleGameLevelPackUI.Hide();
    networkIssuesUI.Hide();
    this.enabled = false;
  }

  public void PackPurchase(InventoryCatalogue.ItemID newUnigamePackID, System.Action newOnCancel) {
    // Enabling starts Update polling and makes the back-button check return false.
    this.enabled = true;
    PackBoardsShow();
    unigamePackID = newUnigamePackID;
    onCancel = newOnCancel;

    EvbeDex.Tracking.Track("present_offer")
      .AddParameter("item_id",  unigamePackID.ToString())
      .AddParameter("item_category", ItemCatalogue.GetCategory(unigamePackID).ToString()).Submit();
  }

  void Update() {

    UIButton highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();
    // A click with nothing highlighted counts as cancelling, so clicking away from the boards
    // closes the offer.
    if (GarteTro.Instance.ButtonWasPressed(GarteTro.Button.Click)) {
      if (highlightedButton != null) {
        switch (highlightedButton.functionality) {
          case "BuyUniPack":
            OnPackPurchase(unigamePackID);
            break;
          case "BuyBundlePack":
            OnPackPurchase(InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle);
            break;
          case "Close":
            if (onCancel != null) {
              onCancel();
            }
            break;
        }
      } else {
        if (onCancel != null) {
          onCancel();
        }
      }
    }
  }

  public void OnPurchasedItem(InventoryCatalogue.ItemID itemID) {
    if ((itemID == unigamePackID ||
        itemID == InventoryCatalogue.ItemID.UniversePidgeyGolfHammerBundle) && onCancel != null) {
      onCancel();
    }
  }

  void OnPackPurchase(InventoryCatalogue.ItemID gamePackToBuy) {
    Debug.Log("onPackPurchase: " + gamePackToBuy);

    Purchaser purchaser = Purchaser.Instance;

    // When the purchaser is uninitialized, the warning is only logged and the request is still
    // made.
    if (!purchaser.IsInitialized()) {
      Debug.LogWarning("Purchaser not initialized");
    }

    purchaser.BuyProduct(gamePackToBuy);
  }

  public bool IsPurchaseBoardEnabled() {
    return enabled;
  }

  GarteTro.CallbackResult OnAppButtonPressed() {
    // While closed, the press is returned unconsumed for other listeners.
    if (!this.enabled) {
      return GarteTro.CallbackResult.NotConsumed;
    }

    if (onCancel != null) {
      onCancel();
      return GarteTro.CallbackResult.Consumed;
    }

    return GarteTro.CallbackResult.NotConsumed;
  }

  public override void OnDestroy() {
    base.OnDestroy();
    Signals.PurchasedItem.Dispatched -= OnPurchasedItem;
    // Removes the delegate added in Start, but only if a MinigameUI still exists.
    MinigameUI minigameUI = SingleInstanceBehavior<MinigameUI>.GetInstance();
    if (minigameUI) {
      SingleInstanceBehavior<MinigameUI>.Instance.isBackButtonEnabled -= isBackButtonEnabled;
    }
    GarteTro.RemoveInputEventListener(GarteTro.Button.App, 3, OnAppButtonPressed);
  }
}
