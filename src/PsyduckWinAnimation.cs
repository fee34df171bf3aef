/*
 * Plays the prize-won presentation. Show lights the logo of the minigame the item belongs to,
 * writes the item's name on the banner, places the item's visual under the display root and
 * triggers the Show animation. SendItemIntoBackpack, OpenBackPack and CloseBackPack then drive the
 * follow-up animations. Start must run before Show, since Start builds the logo map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PsyduckWinAnimation : EvbeDex.SingletonBehavior<PsyduckWinAnimation>
{
    [SerializeField] private Animator animator;
    [SerializeField] private Animator animatorBackPack;
    [SerializeField] private Transform root;

    /// <summary>
    /// The animator parameter hashes are computed once and shared by all instances.
    /// </summary>
    private static int ANIMID_SHOW = Animator.StringToHash("Show");
    private static int ANIMID_ITEM_TO_BAG = Animator.StringToHash("ItemToBag");
    private static int ANIMID_BACKPACK_OPEN = Animator.StringToHash("Open");

    private Dictionary<Minigame.Name, GameObject> bannerLogos;
    private Text bannerItemText;

    public void Start()
    {
        bannerItemText = EvbeDex.Find.ComponentOnChild<Text>(this, "BannerGroup/Banner/Canvas/Text");

        bannerLogos = new Dictionary<Minigame.Name, GameObject>();
        bannerLogos.Add(Minigame.Name.Pidgey, EvbeDex.Find.ChildByName(this, "BannerGroup/Logo/PidgeyLogo"));
        bannerLogos.Add(Minigame.Name.TinderTown, EvbeDex.Find.ChildByName(this, "BannerGroup/Logo/TindertownLogo"));
        bannerLogos.Add(Minigame.Name.Golfatchu, EvbeDex.Find.ChildByName(this, "BannerGroup/Logo/GolfatchuLogo"));
        bannerLogos.Add(Minigame.Name.Slowpoke, EvbeDex.Find.ChildByName(this, "BannerGroup/Logo/SlowpokeLogo"));
        bannerLogos.Add(Minigame.Name.Basket, EvbeDex.Find.ChildByName(this, "BannerGroup/Logo/BasketLogo"));
        bannerLogos.Add(Minigame.Name.Hammer, EvbeDex.Find.ChildByName(this, "BannerGroup/Logo/HammerLogo"));
    }

    public void Show(Transform visualRoot, InventoryCatalogue.ItemID itemID, string displayName)
    {
        var itemAttraction = ItemCatalogue.GetMinigame(itemID);

        // Exactly one logo stays on when the item's minigame is among the six keys; for any other
        // value, such as None, all logos are hidden.
        foreach (Minigame.Name attraction in bannerLogos.Keys)
        {
            if (attraction == itemAttraction)
            {
                bannerLogos[attraction].SetActive(true);
            }
            else
            {
                bannerLogos[attraction].SetActive(false);
            }
        }

        bannerItemText.text = displayName;

        // Assigning parent keeps the world rotation; only local position and scale are reset, so
        // the visual sits at the root's origin at unit scale.
        visualRoot.parent = root;
        visualRoot.localPosition = Vector3.zero;
        visualRoot.localScale = Vector3.one;

        animator.SetTrigger(ANIMID_SHOW);

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("test_board_event_new_high_score", transform);
    }

    public void SendItemIntoBackpack()
    {
        animator.SetTrigger(ANIMID_ITEM_TO_BAG);
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("BackPackScenario", transform);
    }

    public void OpenBackPack()
    {
        animatorBackPack.SetBool(ANIMID_BACKPACK_OPEN, true);
    }

    public void CloseBackPack()
    {
        animatorBackPack.SetBool(ANIMID_BACKPACK_OPEN, false);
    }
}
