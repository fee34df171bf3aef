/*
 * Opens the shared purchase boards for the pack ID set on this object. On cancel, it notifies the
 * child BuyPackButton and then hides the boards.
 */
using UnityEngine;
using EvbeDex;
public class PackPurchasing: MonoBehaviour
{
  BuyPackButton buyPackButton;
  public InventoryCatalogue.ItemID unigamepackID;
  void Awake()
  {
    buyPackButton = Find.ComponentInChildren<BuyPackButton>(this);
  }

  public void OpenPurchaseBoard()
  {
    buyPackButton.OnPurchaseBoardShown();
    PackPurchaseBoardDisplay.Instance.PackPurchase(unigamepackID, onDisplayCancel);
  }

  public void onDisplayCancel()
  {
    buyPackButton.onPurchaseBoardCancel();
    PackPurchaseBoardDisplay.Instance.PackBoardsHide();
  }

}
