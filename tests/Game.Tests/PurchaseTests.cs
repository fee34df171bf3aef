/*
 * Runs in-app purchases through the PurchaserGVR listener against the World's hammer attraction
 * and the pack boards. World builds the purchaser, pointer rig, pack boards, penny controller,
 * player avatar, locked hammer attraction with its unlock button, and the clickable hammer offer.
 * Aim and Click drive the pointer, and Price and Showing read board state by name. With no store
 * initialised a buy fails and is tracked, while a PaidStore handed to OnInitialized makes buys
 * succeed at once and restores owned products through receipts. The paid test restarts into the
 * refund check, which sees the saved purchase and then the relock after a frame.
 */
using System.Collections.Generic;
using System.Linq;
using BelvaNia;
using EvbeDex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class PurchaseTests : GameTest
{
    /// <summary>A store the player has paid: owned products carry a receipt, a purchase goes through.</summary>
    class PaidStore : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        public PaidStore(IStoreListener listener, params ItemID[] owned)
        {
            this.listener = listener;
            // Every purchasable item is listed at $4.99 under the id "wg." plus its numeric item
            // ID; only owned items carry a receipt, the rest get null.
            products = new ProductCollection(ItemCatalogue.GetPurchasableItems().Select(i =>
                new Product(new ProductDefinition("wg." + (int)i), new ProductMetadata("$4.99", "USD", 4.99m), true, owned.Contains(i) ? "receipt" : null)));
        }

        public void InitiatePurchase(Product product)
        {
            // The purchase is reported back to the listener at once, within the same call, and
            // always succeeds.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    /// <summary>Records tracked event names and their "message" parameters.</summary>
    class Tracked : Tracking.Tracker, Tracking.TrackingEvent
    {
        public readonly List<string> log = new List<string>();
        public Tracking.TrackingEvent Track(string name) { log.Add(name); return this; }
        /// <summary>
        /// Only the "message" parameter is logged, right after its event name; all other parameters
        /// are dropped.
        /// </summary>
        public Tracking.TrackingEvent AddParameter(string name, string value) { if (name == "message") log.Add(value); return this; }
        public Tracking.TrackingEvent AddParameter(string name, int value) { return this; }
        public Tracking.TrackingEvent AddParameter(string name, float value) { return this; }
        public Tracking.TrackingEvent AddParameter(string name, double value) { return this; }
        public Tracking.TrackingEvent AddParameter(string name, bool value) { return this; }
        public void Submit() { }
    }

    /// <summary>
    /// Pointer targets: the single-pack button, the bundle button and the hammer offer.
    /// </summary>
    static readonly Vector3 uniButton = new Vector3(-1f, 0f, 2f), bundleButton = new Vector3(1f, 0f, 2f), offerSpot = new Vector3(0f, 0f, 6f);
    PurchaserGVR purchaser;
    PackPurchaseBoardDisplay boards;
    PlayerAvatar avatar;
    Attraction hammer;
    GameObject offer, unlockButton;

    static GameObject At(GameObject obj, Vector3 position)
    {
        obj.transform.position = position;
        return obj;
    }


    /// <summary>The store, the pointer, the pack boards, and the World's hammer attraction with its offer.</summary>
    void World()
    {
        // Stored before Progression is created here.
        PlayerPrefs.SetInt("ProgressionState", (int)Progression.GameState.GolfatchuLocked);
        var events = new GameObject("EventsConfiguration").AddComponent<EventsConfiguration>();
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        events.StartLocal();
        new GameObject("GarteTro", typeof(GarteTro));
        new GameObject("Progression", typeof(Progression));
        new GameObject("PassAndPlay", typeof(PassAndPlay));
        purchaser = new GameObject("Purchaser").AddComponent<PurchaserGVR>();

        PointerRig();

        var root = new GameObject("PackBoards");
        root.SetActive(false);
        // The Network board only needs its Animator and UIBoard; the two pack boards also get a
        // price label and a button.
        foreach (var name in new[] { "BuyUniGameLevelPack", "BuyBundlePack", "Network" })
        {
            var board = Make(root, name + "BoardPosOffset/" + name + "Board", typeof(Animator), typeof(UIBoard));
            if (name == "Network") continue;
            Make(board, "Price Tag Root/Price Tag/Visuals/Canvas/Price Tag Label", typeof(Text));
            // The button is the parent of VisualRoot, placed at the bundle or single-pack spot and
            // put on the UI layer so the pointer can click it.
            var button = At(Make(board, "Button/VisualRoot").transform.parent.gameObject, name == "BuyBundlePack" ? bundleButton : uniButton);
            button.AddComponent<BoxCollider>();
            button.layer = LayerMask.NameToLayer("UI");
            button.AddComponent<UIButton>().functionality = name == "BuyBundlePack" ? "BuyBundlePack" : "BuyUniPack";
        }
        boards = root.AddComponent<PackPurchaseBoardDisplay>();
        root.SetActive(true);

        var penny = new GameObject("PennyController");
        penny.SetActive(false);
        var pool = penny.AddComponent<ObjectPool>();
        // The pool starts with no preset prefabs and nothing buffered.
        pool.presetObjectPrefabs = new GameObject[0];
        pool.amountToBuffer = new int[0];
        var pennyController = penny.AddComponent<PennyController>();
        Set(pennyController, "pennyPrefab", Engine.NewPrefab("Penny"));
        var trail = Engine.NewPrefab("PennyTrail");
        Make(trail, "Particles", typeof(ParticleSystem));
        Set(pennyController, "trailPrefab", trail.AddComponent<PennyTrail>());
        Make(penny, "NearHammer");
        penny.SetActive(true);

        var body = new GameObject("PlayerAvatar", typeof(CapsuleCollider));
        // A kinematic body lets the avatar be moved by NavigateTo and HammerAttractionUnlockLogic.
        body.AddComponent<Rigidbody>().isKinematic = true;
        Make(body, "SpeechBubbleRoot");
        avatar = body.AddComponent<PlayerAvatar>();

        var attraction = At(new GameObject("HammerAttraction"), new Vector3(0f, 0f, 12f));
        attraction.SetActive(false);
        hammer = attraction.AddComponent<Attraction>();
        hammer.sceneToLoad = Minigame.Name.Hammer;
        Make(attraction, "AvailableRoot/Exit");
        Make(attraction, "AvailableRoot/Entrance");
        Make(attraction, "UnavailableRoot");
        // The unlock button is a trigger at (3, 0, 12); the paid test walks the avatar onto it.
        unlockButton = At(Make(attraction, "UnlockButton", typeof(BoxCollider)), new Vector3(3f, 0f, 12f));
        unlockButton.GetComponent<BoxCollider>().isTrigger = true;
        var unlock = unlockButton.AddComponent<UnlockButton>();
        unlock.miniGame = Minigame.Name.Hammer;
        Set(unlock, "buttonTransform", Make(unlockButton, "Button").transform);
        Set(unlock, "unlockEffectPrefab", Engine.NewPrefab("UnlockSmoke"));
        Set(unlock, "unlockEffectRoot", Make(unlockButton, "Effect"));
        var logic = attraction.AddComponent<HammerAttractionUnlockLogic>();
        logic.playerAvatar = avatar;
        // After a successful buy the avatar is moved to (3, 0, 9), which the paid test asserts.
        logic.movePlayerToPositionOnBuy = At(Make(attraction, "BuySpot"), new Vector3(3f, 0f, 9f)).transform;
        attraction.SetActive(true);

        offer = At(new GameObject("BuyHammer", typeof(BoxCollider)), offerSpot);
        offer.layer = LayerMask.NameToLayer("Crosshair");
        // The offer stays inactive until its buy settings and avatar are set.
        offer.SetActive(false);
        var buy = offer.AddComponent<ClickInteractionBuyHammer>();
        buy.tutorialID = SpeechBubble.TutorialID.ClickToBuy;
        buy.unigamepackID = ItemID.UniverseHammerGameUnlock;
        buy.playerAvatar = avatar;
        offer.SetActive(true);
    }

    /// <summary>Turns the controller so that its pointer aims at a spot.</summary>
    static void Aim(Vector3 at)
    {
        // The pointer's position moves with the controller's orientation, so the aim is redone
        // three times, each from the position left by the previous step.
        for (int i = 0; i < 3; i++)
        {
            var from = GameObject.Find("Pointer").transform.position;
            // Undoing the 15 degree pitch offsets the pointer's tilt against the controller.
            GvrControllerInput.SetOrientation(Quaternion.LookRotation(at - from) * Quaternion.Inverse(Quaternion.Euler(15f, 0f, 0f)));
            Engine.Step();
        }
    }

    static string Price(string board)
    {
        return GameObject.Find(board + "Board").transform.Find("Price Tag Root/Price Tag/Visuals/Canvas/Price Tag Label").GetComponent<Text>().text;
    }

    static bool Showing(string board)
    {
        return GameObject.Find(board + "Board").GetComponent<UIBoard>().IsShowing();
    }

    /// <summary>Points at the hammer offer and clicks it: the pack board opens over the hammer game.</summary>
    void OpenHammerOffer()
    {
        Aim(offerSpot);
        Click();
        Assert.True(boards.IsPurchaseBoardEnabled());
    }

    [Fact]
    public void Unpaid_store_prices_the_hammer_offer_and_a_buy_grants_nothing()
    {
        if (Isolate()) return;
        var tracked = new Tracked();
        // The tracker is registered before the world exists so every purchase event is logged.
        Tracking.RegisterTracker(tracked);
        World();
        OpenHammerOffer();
        // With no store initialised both boards show $0.99.
        Assert.Equal("$0.99", Price("BuyUniGameLevelPack"));
        Assert.Equal("$0.99", Price("BuyBundlePack"));

        Aim(uniButton);
        Click();
        Engine.Step();

        // Events before the purchase starts are skipped; the buy logs its start, its failure and
        // the "PaymentDeclined" message in that order.
        Assert.Equal(new[] { "rg_iap_purchase_initiate", "rg_iap_purchase_failed", "PaymentDeclined" }, tracked.log.SkipWhile(e => e != "rg_iap_purchase_initiate"));
        Assert.False(Inventory.Instance.HasItem(ItemID.UniverseHammerGameUnlock));
        Assert.True(boards.IsPurchaseBoardEnabled());
        // Pressing and releasing the app button closes the pack board within a second.
        GvrControllerInput.SetAppButton(true);
        Engine.Step();
        GvrControllerInput.SetAppButton(false);
        Engine.StepSeconds(1f);
        Assert.False(boards.IsPurchaseBoardEnabled());
        Assert.True(hammer.IsLocked());
        Assert.True(offer.activeSelf);
        // After the failed buy the offer still shows and the unlock button stays hidden.
        Assert.False(unlockButton.activeSelf);
    }

    [Fact]
    public void Paid_hammer_purchase_is_saved_and_unlocks_after_its_unlock_button()
    {
        if (Isolate()) return;
        World();
        Engine.Step();
        var store = new PaidStore(purchaser);
        // The same PaidStore instance is both the controller and the extension provider.
        purchaser.OnInitialized(store, store);
        OpenHammerOffer();
        Assert.Equal("$4.99", Price("BuyUniGameLevelPack"));

        Aim(uniButton);
        Click();
        Engine.StepSeconds(1f);

        Assert.True(Inventory.Instance.HasBoughtItem(ItemID.UniverseHammerGameUnlock));
        Assert.False(boards.IsPurchaseBoardEnabled());
        Assert.False(offer.activeSelf);
        // Buying moves the avatar to the BuySpot but leaves the hammer locked until the unlock
        // button is reached.
        Assert.Equal(new Vector3(3f, 0f, 9f), avatar.transform.position);
        Assert.True(hammer.IsLocked());
        Assert.True(unlockButton.activeSelf);

        avatar.NavigateTo(unlockButton.transform.position);
        Engine.StepSeconds(3f);
        Assert.False(hammer.IsLocked());
        // The refund check has no Fact attribute, so xUnit never runs it on its own; it is reached
        // only through this restart.
        Restart(nameof(Refund_relocks_the_hammer_at_store_start));
    }

    public void Refund_relocks_the_hammer_at_store_start()
    {
        if (Isolate()) return;
        // The bought flag saved by the paid test is still there at the start of this run.
        Assert.True(Inventory.Instance.HasBoughtItem(ItemID.UniverseHammerGameUnlock));
        World();
        Assert.True(Progression.Instance.IsHammerGameUnlocked());
        // No PaidStore is handed to the purchaser in this run; after one frame the bought flag is
        // cleared and the hammer is locked again.
        Engine.Step();
        Assert.False(Inventory.Instance.HasBoughtItem(ItemID.UniverseHammerGameUnlock));
        Assert.True(Progression.Instance.IsAttractionLocked(Minigame.Name.Hammer));
    }

    [Fact]
    public void Pack_button_shows_the_network_board_until_the_store_is_ready_and_hides_once_a_receipt_restores_the_bundle()
    {
        if (Isolate()) return;
        World();
        var menu = new GameObject("GolfMenu", typeof(HierarchicalMenu));
        // The menu is filled while inactive, so its components wake with the pack and its button
        // in place.
        menu.SetActive(false);
        Make(menu, "Level", typeof(MenuLevel));
        Make(menu, "Level/Pack").AddComponent<PackPurchasing>().unigamepackID = ItemID.UniverseGolfLevelPackA;
        var button = Make(menu, "Level/Pack/BuyPack", typeof(BuyPackButton));
        menu.SetActive(true);

        button.GetComponent<BuyPackButton>().Select();
        // Before any store is ready the pack button shows only the Network board.
        Assert.True(Showing("Network"));
        Assert.False(Showing("BuyUniGameLevelPack"));
        // The click is aimed at (0, 6, 2), above both pack buttons, and closes the Network board
        // without opening a pack board.
        Aim(new Vector3(0f, 6f, 2f));
        Click();
        Assert.False(boards.IsPurchaseBoardEnabled());
        Assert.False(Showing("Network"));

        // Only the bundle carries a receipt, so initialising restores it as bought and hides the
        // pack button.
        var store = new PaidStore(purchaser, ItemID.UniversePidgeyGolfHammerBundle);
        purchaser.OnInitialized(store, store);
        Engine.Step();
        Assert.True(Inventory.Instance.HasBoughtItem(ItemID.UniversePidgeyGolfHammerBundle));
        Assert.False(button.activeSelf);
    }
}
