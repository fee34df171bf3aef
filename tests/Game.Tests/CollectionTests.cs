/*
 * Builds the Startup and Collection scenes in code, loads them, and plays the collection menu by
 * aiming the controller's laser at objects and clicking. BuildCollection fills the static fields
 * head, pidgey, credits, glasses, exit and equip, which the tests then aim at. Each test reruns in
 * a fresh context, so those fields are rebuilt every time. Targets sit on the plane z = 3, spread
 * 1.5 units apart in x and y. The first test ends by restarting the game on its saved PlayerPrefs
 * and running ReadBack there.
 */
using System;
using EvbeDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class CollectionTests : GameTest
{
    static GameObject head, pidgey, credits, glasses, exit, equip;

    /// <summary>The object at path below parent (made as needed), with these components added.</summary>
    static GameObject Obj(GameObject parent, string path, params Type[] components)
    {
        // The path is walked one segment at a time, and "." keeps the current object, so Obj(x,
        // ".", types) only adds components to x. An existing child is reused rather than
        // duplicated, which lets later calls extend a hierarchy that was built earlier.
        var current = parent;
        foreach (var name in path.Split('/'))
        {
            if (name == ".") continue;
            var found = current.transform.Find(name);
            current = found != null ? found.gameObject : Boot.Child(current, name);
        }
        foreach (var type in components) current.AddComponent(type);
        return current;
    }

    /// <summary>A pointer target at (x, y, 3) with these components added last.</summary>
    static GameObject Target(GameObject parent, string path, float x, float y, params Type[] components)
    {
        // The sphere collider is what the laser hits. The requested components come after it,
        // through the "." path on the same object.
        var target = Obj(parent, path, typeof(SphereCollider));
        target.transform.position = new Vector3(x, y, 3f);
        return Obj(target, ".", components);
    }

    static GameObject Button(GameObject parent, string path, string functionality, float x, float y)
    {
        // VisualRoot is made before the UIButton component, so it already exists as a child when
        // the button is added.
        Obj(parent, path + "/VisualRoot");
        var button = Target(parent, path, x, y, typeof(UIButton));
        button.GetComponent<UIButton>().functionality = functionality;
        button.layer = LayerMask.NameToLayer("UI");
        return button;
    }

    static void BuildStartup()
    {
        var switcher = new GameObject("SceneSwitcher");
        Obj(switcher, "LoadingGameObject").SetActive(false);
        var boot = new GameObject("Boot");
        // All the boot components go on one object. SceneSwitcher is added only after them, on the
        // separate switcher object whose LoadingGameObject child starts inactive.
        foreach (var type in new[] { typeof(GarteTro), typeof(GlobalFading), typeof(Progression), typeof(CollectionTracking), typeof(BelvaNia.EventsConfiguration) })
        {
            boot.AddComponent(type);
        }
        switcher.AddComponent<SceneSwitcher>();
        // Queues are set before StartLocal is called.
        boot.GetComponent<BelvaNia.EventsConfiguration>().SetQueues(Signals.localQueue, Signals.remoteQueue);
        boot.GetComponent<BelvaNia.EventsConfiguration>().StartLocal();
    }

    /// <summary>What the Collection scene holds, built inactive and then woken as a scene load would.</summary>
    static void BuildCollection()
    {
        Boot.AddMainCamera();
        var scene = new GameObject("Collection");
        // The root stays inactive while the hierarchy is assembled and is activated last.
        // Components therefore wake only once their children and siblings exist, as they would in
        // a loaded scene.
        scene.SetActive(false);
        var pointer = Obj(scene, "ControllerPointer", typeof(GvrArmModel));
        Obj(pointer, "Pointer", typeof(LineRenderer));
        Obj(pointer, "Wrist", typeof(ControllerGraphicsHandle));
        Obj(pointer, "Reticle/ReticleMeshUI", typeof(MeshRenderer));
        Obj(pointer, "Reticle/ReticleMeshGround", typeof(MeshRenderer));
        // ControllerPointer is added after its Pointer, Wrist and Reticle children are in place.
        Obj(pointer, ".", typeof(ControllerPointer));
        Obj(scene, "MinigameUI", typeof(MinigameUI));
        Obj(scene, "CollectionSignalSender", typeof(CollectionSignalSender));

        var menu = Obj(scene, "Menu");
        var headItems = Obj(menu, "HeadItems", typeof(MenuLevel));
        Obj(headItems, "Glasses/Equipped");
        Obj(headItems, "Glasses/NewIndicator");
        glasses = Target(headItems, "Glasses", 1.5f, -1.5f, typeof(CollectionItemMenuItem));
        glasses.GetComponent<CollectionItemMenuItem>().itemID = ItemID.VanityHeadGlasses1;
        // HeadItems starts hidden; entering a category is what shows it.
        headItems.SetActive(false);
        Obj(menu, "Categories", typeof(MenuLevel));
        foreach (var category in new[] { ItemCategory.HeadCustomizationItems, ItemCategory.PidgeyCar })
        {
            string name = "Categories/" + category;
            Obj(menu, name + "/NewInCategoryIndicator");
            Obj(menu, name + "/SelectionAnimation/Visuals/UnavailableIndicator");
            Obj(menu, name + "/ParentIndicator").SetActive(false);
            // PidgeyCar sits at (-1.5, 0) and HeadCustomizationItems at (0, 0); Credits is placed
            // below at (1.5, 0). All three are on the z = 3 plane, and both categories open the
            // same HeadItems level.
            var item = Target(menu, name, category == ItemCategory.PidgeyCar ? -1.5f : 0f, 0f, typeof(CollectionGameCategoryItem));
            item.GetComponent<CollectionGameCategoryItem>().category = category;
            item.GetComponent<CollectionGameCategoryItem>().submenu = headItems.GetComponent<MenuLevel>();
        }
        head = Obj(menu, "Categories/HeadCustomizationItems");
        pidgey = Obj(menu, "Categories/PidgeyCar");
        credits = Target(menu, "Categories/Credits", 1.5f, 0f, typeof(CollectionCreditsItem));
        Obj(menu, ".", typeof(HierarchicalMenu));

        Obj(scene, "Exit/Canvas/ExitText", typeof(Text));
        exit = Target(scene, "Exit", 0f, 1.5f, typeof(CollectionExit));
        Obj(scene, "Credits", typeof(Animator));
        Button(scene, "Credits/Visuals/CloseButton", "Close", 3f, -3f);

        var inspector = Obj(scene, "ItemInspector");
        foreach (var label in new[] { "ItemName", "ItemDescription" })
        {
            Obj(inspector, "Offsetter/Board/Canvas/" + label, typeof(Text), typeof(LocalizedText));
        }
        Obj(inspector, "Offsetter/Board", typeof(Animator));
        Obj(inspector, "InspectItemTransform").transform.position = new Vector3(0f, -3f, 3f);
        Obj(inspector, "Offsetter/Board/Price Tag Root/Price Tag/Visuals/Canvas/Price Tag Label", typeof(Text));
        Obj(inspector, "Offsetter/Board/BuyButton");
        equip = Button(inspector, "Offsetter/Board/EquipButton", "Equip", -1.5f, 1.5f);
        Button(inspector, "Offsetter/Board/CloseButton", "Close", 3f, -3f);
        Obj(inspector, ".", typeof(ItemInspector));
        // Obj finds the Credits object made earlier with its Animator and adds CreditsDisplay to
        // it, just before the scene root wakes.
        Obj(scene, "Credits", typeof(CreditsDisplay));
        scene.SetActive(true);
    }

    static void OpenCollection()
    {
        Boot.Prepare();
        Engine.OnSceneLoad("Startup", BuildStartup);
        Engine.OnSceneLoad("Collection", BuildCollection);
        SceneManager.LoadScene("Startup");
        // One step runs Startup before the Collection load is requested through Universe.
        Engine.Step();
        Universe.LoadScene("Collection");
        Assert.True(Engine.StepUntil(() => SceneManager.GetActiveScene().name == "Collection", 600));
        // Two more seconds pass before any input is given.
        Engine.StepSeconds(2f);
    }

    /// <summary>Turns the controller so that the laser (from the arm model's pointer) goes through the target.</summary>
    static void PointAt(GameObject target)
    {
        var rotation = Quaternion.identity;
        // The laser starts at an offset from the elbow that turns with the controller, so the
        // origin depends on the rotation being solved for. Each of the four passes recomputes the
        // origin from the last guess and re-aims from it, adding the fixed -15° pitch each time.
        for (int i = 0; i < 4; i++)
        {
            var origin = UnityEngine.Object.FindObjectOfType<GvrArmModel>().elbowRestPosition + rotation * new Vector3(0f, -0.005f, 0.39f);
            rotation = Quaternion.LookRotation(target.transform.position - origin) * Quaternion.Euler(-15f, 0f, 0f);
        }
        GvrControllerInput.SetOrientation(rotation);
        // Three frames let the pointer pick up the new orientation before any click.
        Engine.StepFrames(3);
    }

    static void App()
    {
        GvrControllerInput.SetAppButton(true);
        Engine.Step();
        GvrControllerInput.SetAppButton(false);
        Engine.Step();
    }

    /// <summary>
    /// Name of the level the HierarchicalMenu currently shows.
    /// </summary>
    static string Level()
    {
        return UnityEngine.Object.FindObjectOfType<HierarchicalMenu>().CurrentLevel.name;
    }

    [Fact]
    public void Enter_a_category_equip_a_held_item_back_out_level_by_level_and_exit_to_the_World()
    {
        if (Isolate()) return;
        // Owning the glasses before the scene opens is what lights the head category's new-item
        // indicator checked below.
        Inventory.Instance.AddItem(ItemID.VanityHeadGlasses1);
        OpenCollection();
        Assert.True(Find.ChildByName(head, "NewInCategoryIndicator").activeSelf);

        PointAt(head);
        Click();
        Assert.Equal("HeadItems", Level());
        Assert.True(Find.ChildByName(head, "ParentIndicator").activeSelf);

        PointAt(glasses);
        Click();
        Assert.True(ItemInspector.Instance.enabled);
        Assert.Equal("Glasses 1", GameObject.Find("ItemName").GetComponent<Text>().text);
        // Half a second passes after the inspector opens before its equip button is aimed at.
        Engine.StepSeconds(0.5f);
        PointAt(equip);
        Click();
        Assert.True(Inventory.Instance.IsItemEquipped(ItemID.VanityHeadGlasses1));
        Assert.False(equip.activeSelf);

        // The first App press closes only the inspector; the second one leaves HeadItems for
        // Categories.
        App();
        Assert.False(ItemInspector.Instance.enabled);
        Assert.Equal("HeadItems", Level());
        App();
        Assert.Equal("Categories", Level());
        Assert.False(Find.ChildByName(head, "ParentIndicator").activeSelf);

        PointAt(exit);
        Click();
        Assert.True(Engine.StepUntil(() => SceneManager.GetActiveScene().name == "World", 600));
        // Leaving through the exit clears the item's new flag.
        Assert.False(Inventory.Instance.IsItemNewInCollection(ItemID.VanityHeadGlasses1));
        // Saves PlayerPrefs and runs ReadBack in a fresh context on that same file, so the equip
        // has to have been persisted.
        Restart(nameof(ReadBack));
    }

    /// <summary>
    /// Has no Fact attribute, so it runs only through Restart. There, prefsPath is already set to
    /// the saved file, so Isolate reuses it and RunFresh does not delete it.
    /// </summary>
    public void ReadBack()
    {
        if (Isolate()) return;
        Assert.True(Inventory.Instance.IsItemEquipped(ItemID.VanityHeadGlasses1));
    }

    [Fact]
    public void A_locked_category_stays_shut_and_App_closes_the_credits_inside_the_collection_each_time()
    {
        if (Isolate()) return;
        OpenCollection();
        // PidgeyCar shows as unavailable and clicking it leaves the menu on Categories, while the
        // head category stays enterable.
        Assert.True(Find.ChildByName(pidgey, "SelectionAnimation/Visuals/UnavailableIndicator").activeSelf);
        Assert.False(Find.ChildByName(head, "SelectionAnimation/Visuals/UnavailableIndicator").activeSelf);
        PointAt(pidgey);
        Click();
        Assert.Equal("Categories", Level());

        // Runs twice so the credits must reopen after App has closed them, with the active scene
        // staying Collection throughout.
        for (int i = 0; i < 2; i++)
        {
            PointAt(credits);
            Click();
            Assert.True(CreditsDisplay.Instance.IsCreditsDisplaying());
            App();
            Assert.False(CreditsDisplay.Instance.IsCreditsDisplaying());
            Engine.StepSeconds(2f);
        }
        Assert.Equal("Collection", SceneManager.GetActiveScene().name);

        PointAt(head);
        Click();
        Assert.Equal("HeadItems", Level());
    }
}
