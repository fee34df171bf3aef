/*
 * Drives the basket minigame's scoring end to end: a game end pays bonus tickets, uses up a frenzy
 * item, keeps a local record and fills the scoreboard, and a two-player session started at the
 * lever ends on a board sorted best first. Park sets up the boot scene's services and registers
 * scene-load handlers that rebuild World and Basket. It also records each loaded scene name in
 * loaded, which Reach waits on and then clears. Clickable puts every clickable box on the
 * pointer's line at its own depth, so which boxes are active decides what a click meets. EndGame
 * feeds Scoring a FinalScore from Score and returns the scoreboard once its continue prompt shows.
 */
using System.Reflection;
using EvbeDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class ScoringTests : GameTest
{
    [Fact]
    public void A_game_end_pays_its_tickets_once_doubled_by_a_frenzy_and_keeps_the_local_record()
    {
        if (Isolate()) return;
        Park();
        Inventory.Instance.AddItem(ItemID.UniverseTicketFrenzy);
        var board = EndGame(7510f);

        // (9 collected + 4 for the 4000 tier) x 2
        Assert.Equal(30 + 26, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.Equal(0, Inventory.Instance.GetNumItems(ItemID.UniverseTicketFrenzy));
        Assert.Equal(26, PsyduckAttraction.GetNumDoorTickets());
        Assert.Equal("26", Text(board, "Canvas/TotalTicketCount/Text"));
        Assert.True(Obj(board, "TicketFrenzy").activeSelf);
        Assert.True(Obj(board, "TicketGroup2").activeSelf);
        Assert.False(Obj(board, "TicketGroup3").activeSelf);
        Assert.Equal("Hits", Text(board, "Canvas/DynamicContent/ScoreRow(Clone)/Heading"));
        Assert.Equal("7510", Text(board, "Canvas/DynamicContent/TotalRow/Score"));
        // The first game sets the record, so the row shows the new-record text and PlayerPrefs
        // keeps 7510.
        Assert.Equal("New record!", Text(board, "Canvas/DynamicContent/LocalRecordRow/Score"));
        Assert.Equal(7510f, PlayerPrefs.GetFloat("highscore_Basket1LocalRecord"));

        // Leaving the board returns to World; the balance stays at 56, so the payout is not made a
        // second time.
        Click();
        Reach("World");
        Assert.Equal(56, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));

        // 3500 falls in the 3000 tier: 9 collected plus 1 bonus, not doubled because the frenzy
        // item is used up, which gives 10.
        board = EndGame(3500f);
        Assert.Equal(56 + 10, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.Equal("10", Text(board, "Canvas/TotalTicketCount/Text"));
        Assert.False(Obj(board, "TicketFrenzy").activeSelf);
        Assert.Equal("7510", Text(board, "Canvas/DynamicContent/LocalRecordRow/Score"));
        Assert.Equal(7510f, PlayerPrefs.GetFloat("highscore_Basket1LocalRecord"));
    }

    [Fact]
    public void A_two_player_session_from_the_lever_ends_on_the_board_sorted_best_first()
    {
        if (Isolate()) return;
        StartTwoPlayerSession();
        Click();

        // Each round is one player's turn: the game waits in Basket with time stopped until a
        // click marks the player ready, then ends without loading Basket again.
        foreach (var score in new[] { 3000f, 8000f })
        {
            Reach("Basket");
            bool ready = false;
            PassAndPlay.Instance.AwaitPlayerReady(() => ready = true);
            Engine.Step();
            // The prompt's text comes from the "Player {0}" string that BuildMinigame sets on the
            // label.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Player " + PassAndPlay.Instance.GetCurrentPlayerNumber(), Text(GameObject.Find("MinigameUI"), "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer"));
            Click();
            Assert.True(ready);
            // load is false because Reach has already waited for Basket; the click after it leaves
            // the board.
            EndGame(score, false);
            Click();
        }

        // Rounds of 3000 and 8000 must give rows ordered player 2 with 8000, then player 1 with
        // 3000.
        Assert.True(Engine.StepUntil(() => GameObject.Find("PassAndPlay") != null && Shown(GameObject.Find("PassAndPlay"), "Menus/" + SmallBoard), 600));
        var end = Obj(GameObject.Find("PassAndPlay"), "Menus/" + SmallBoard);
        Assert.Equal(new[] { "2", "8000", "1", "3000" }, new[] { Text(end, "Canvas/Row1"), Text(end, "Canvas/Player1Score"), Text(end, "Canvas/Row2"), Text(end, "Canvas/Player2Score") });
        Assert.False(PassAndPlay.Instance.PassAndPlayModeActive);
    }

    [Fact]
    public void A_stray_click_in_the_quit_confirmation_leaves_it_open()
    {
        if (Isolate()) return;
        var world = StartTwoPlayerSession();
        GvrControllerInput.SetAppButton(true);
        Engine.Step();
        GvrControllerInput.SetAppButton(false);
        Engine.StepFrames(2);
        Assert.True(Shown(world, "Menus/PassAndPlayConfirmQuit"));

        Click(); // the pointer rests on the player-count board's "2"
        Assert.True(Shown(world, "Menus/PassAndPlayConfirmQuit"));
    }

    [Fact]
    public void The_closed_end_of_session_board_stands_copied_at_its_offset()
    {
        if (Isolate()) return;
        Park();
        Universe.ShowWorld();
        Reach("World");
        var menus = Obj(GameObject.Find("PassAndPlay"), "Menus");
        // With Two (depth 2) switched off, the nearest box on the pointer's line is the small
        // board's Done button at 2.5.
        Obj(menus, "PlayerNumberPick/Two").SetActive(false);
        var offset = Obj(menus, "PassAndPlayOldScoreboardOffset").transform;
        offset.position = new Vector3(3f, 2f, 6f);
        // Two scores end a session on the board; after the click and half a second, the offset's
        // first child must sit exactly at the offset's moved position (3, 2, 6).
        PassAndPlayWorldController.Instance.DisplayEndOfSessionScore(new[] { Score(3000f), Score(8000f) });
        Engine.StepFrames(2);
        Click();
        Engine.StepSeconds(0.5f);
        Assert.Equal(offset.position, offset.GetChild(0).position);
    }

    [Fact]
    public void A_board_without_an_image_entry_template_still_shows_the_total_and_the_prompt()
    {
        if (Isolate()) return;
        Park();
        // This Basket handler builds the minigame and destroys the scoreboard's ImageListEntry
        // template; EndGame still adds an image entry, so the board meets an entry with no
        // template.
        Engine.OnSceneLoad("Basket", () => UnityEngine.Object.DestroyImmediate(BuildMinigame().transform.Find("Canvas/DynamicContent/ImageListEntry").gameObject));
        var board = EndGame(3500f, true, new FinalScore.ImageListEntry());
        Assert.Equal("3500", Text(board, "Canvas/DynamicContent/TotalRow/Score"));
    }

    [Fact]
    public void Tiers_past_the_last_extrapolate_from_the_last_two()
    {
        if (Isolate()) return;
        // The tiers sit at indexes 0 to 3 with limits 0, 3000, 4000 and 10000. 4.5 is 1.5 past the
        // last one, whose step from 4000 is 6000, so the result is 10000 + 1.5 × 6000 = 19000.
        Assert.Equal(19000f, Score(0f).GetScoreForTier(4.5f));
    }

    /// <summary>
    /// Name of the last loaded scene, set by the handler Park adds to Signals.sceneLoaded and
    /// cleared by Reach.
    /// </summary>
    static string loaded;

    /// <summary>Pulls the lever in World and picks two players; the attraction board is shown.</summary>
    static GameObject StartTwoPlayerSession()
    {
        Park();
        Universe.ShowWorld();
        Reach("World");

        // The first click pulls the lever; once the pick board shows and half a second passes, the
        // second click presses Two, whose functionality is "2".
        Click();
        var world = GameObject.Find("PassAndPlay");
        Assert.True(Engine.StepUntil(() => Shown(world, "Menus/PlayerNumberPick"), 300));
        Engine.StepSeconds(0.5f);
        Click();
        Assert.Equal(2, PassAndPlay.Instance.GetAmountOfPlayers());
        Assert.True(Shown(world, "Menus/SelectAttractionOffset/SelectAttraction"));
        Engine.StepSeconds(1f);
        return world;
    }

    /// <summary>Waits for the next load of the scene and its fade-in.</summary>
    static void Reach(string scene)
    {
        // Waits up to 900 for loaded to match, then clears it so that a later Reach needs a fresh
        // load before stepping 1.5 seconds.
        Assert.True(Engine.StepUntil(() => loaded == scene, 900));
        loaded = null;
        Engine.StepSeconds(1.5f);
    }

    const string SmallBoard = "PassAndPlayScoreboards/PassAndPlayScoreBoardSmall";

    /// <summary>The boot scene's part: event queues, input, fading, scene switching, progression and pass-and-play.</summary>
    static void Park()
    {
        PlayerPrefs.SetInt("ProgressionState", (int)Progression.GameState.PassAndPlayAvailable);
        var events = new GameObject("EventsConfiguration").AddComponent<BelvaNia.EventsConfiguration>();
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        events.StartLocal();
        new GameObject("GarteTro").AddComponent<GarteTro>();
        new GameObject("GlobalFading").AddComponent<GlobalFading>();
        var switcher = new GameObject("SceneSwitcher");
        // The loading child is made and switched off before SceneSwitcher is added, so it already
        // exists when the component is added.
        Obj(switcher, "LoadingGameObject").SetActive(false);
        switcher.AddComponent<SceneSwitcher>();
        new GameObject("Progression").AddComponent<Progression>();
        new GameObject("PassAndPlayMode").AddComponent<PassAndPlay>();
        SceneSwitcher.MakePermanent(SceneManager.GetActiveScene().name);
        // Each load of Basket or World rebuilds that scene's objects through BuildMinigame or
        // BuildWorld.
        Engine.OnSceneLoad("Basket", () => BuildMinigame());
        Engine.OnSceneLoad("World", BuildWorld);
        Signals.sceneLoaded.Dispatched += name => loaded = name;
    }

    /// <summary>Loads the minigame (unless in it), ends it with a score and waits for the board to finish.</summary>
    static GameObject EndGame(float total, bool load = true, FinalScore.ImageListEntry image = null)
    {
        if (load)
        {
            Universe.LoadScene("Basket");
            Reach("Basket");
        }
        var score = Score(total);
        if (image != null) score.ImageList.Add(image);
        score.Scores.Add(new FinalScore.ScoreEntry { heading = "Hits", score = "42" });
        // The board is taken before scoring starts; the wait below allows 600 for its continue
        // prompt, then three seconds more.
        var board = Scoreboard.Instance.gameObject;
        Scoring.CalculateAndShowFinalScore(score, Minigame.Name.Basket, 1);
        Assert.True(Engine.StepUntil(() => Obj(board, "Canvas/ContinuePrompt").activeSelf, 600));
        Engine.StepSeconds(3f);
        return board;
    }

    /// <summary>A basket score with 9 tickets collected and the bonus tiers 0, 3000, 4000 and 10000.</summary>
    static FinalScore Score(float total)
    {
        var score = new FinalScore { TotalScore = total, TicketsCollected = 9 };
        // Pairs of score limit and bonus tickets, read two at a time: 0→0, 3000→1, 4000→4,
        // 10000→9.
        int[] tiers = { 0, 0, 3000, 1, 4000, 4, 10000, 9 };
        for (int i = 0; i < tiers.Length; i += 2)
        {
            score.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = tiers[i], bonusTickets = tiers[i + 1] });
        }
        return score;
    }

    /// <summary>The minigame UI and the scoreboard, which it returns.</summary>
    internal static GameObject BuildMinigame()
    {
        var ui = new GameObject("MinigameUI");
        UIBoard(ui, "ConfirmQuit");
        UIBoard(ui, "PassAndPlayConfirmQuit");
        UIBoard(ui, "PassAndPlayReadyOffset/PassAndPlayReady");
        Add<Text>(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer");
        // The ready label has both a Text and a LocalizedText with "Player {0}"; the two-player
        // test reads it as Player 1 or Player 2.
        Set(Add<LocalizedText>(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer"), "stringID", "Player {0}");
        ui.AddComponent<MinigameUI>();
        return BuildScoreboard();
    }

    static void BuildWorld()
    {
        Boot.AddMainCamera();
        var pointer = new GameObject("ControllerPointer");
        // The pointer is at height 1, the same as every box Clickable places, so all of those
        // boxes lie on the line straight ahead along z.
        pointer.transform.position = new Vector3(0f, 1f, 0f);
        Add<LineRenderer>(pointer, "Pointer");
        Obj(pointer, "Wrist");
        Add<ControllerGraphicsHandle>(pointer, "Controller");
        Add<MeshRenderer>(pointer, "Reticle/ReticleMeshUI");
        Add<MeshRenderer>(pointer, "Reticle/ReticleMeshGround");
        pointer.AddComponent<ControllerPointer>();
        var avatar = new GameObject("PlayerAvatar");
        Obj(avatar, "SpeechBubbleRoot");
        avatar.AddComponent<PlayerAvatar>();

        var pap = new GameObject("PassAndPlay");
        var menus = Obj(pap, "Menus");
        foreach (var board in new[] { "PassAndPlayConfirmQuit", "PlayerNumberPick", "SelectAttractionOffset/SelectAttraction", SmallBoard, "PassAndPlayScoreboards/PassAndPlayScoreBoardMedium", "PassAndPlayScoreboards/PassAndPlayScoreBoardLarge" })
        {
            UIBoard(menus, board);
        }
        for (int row = 1; row <= 2; row++)
        {
            Add<Text>(menus, SmallBoard + "/Canvas/Row" + row);
            Add<Text>(menus, SmallBoard + "/Canvas/Player" + row + "Score");
        }
        Obj(menus, "PassAndPlayOldScoreboardOffset");
        Obj(menus, "PlayerNumberPick/Two/VisualRoot");
        // Depths on the pointer's line: Two at 2, the small board's Done at 2.5, the lever at 3
        // and the attraction door at 5.
        Clickable<UIButton>(menus, "PlayerNumberPick/Two", 2f, "UI").functionality = "2";
        Obj(menus, SmallBoard + "/UIButtonCheck/VisualRoot");
        Clickable<UIButton>(menus, SmallBoard + "/UIButtonCheck", 2.5f, "UI").functionality = "Done";
        Obj(pap, "UnavailableRoot").SetActive(false);
        Add<UnlockButton>(pap, "UnavailableRoot/UnlockButton");
        Add<Animator>(pap, "AvailableRoot/Lever/LeverPivot");
        Clickable<ClickInteractionLever>(pap, "AvailableRoot/Lever", 3f, "Crosshair").tutorialID = SpeechBubble.TutorialID.ClickToPullLever;
        var controller = pap.AddComponent<PassAndPlayWorldController>();
        controller.menuHolder = menus;
        Set(controller, "pullLeverTargetTransform", new[] { Obj(pap, "LeverSpot").transform });

        var attraction = new GameObject("BasketAttraction");
        Obj(attraction, "AvailableRoot/Exit");
        Obj(attraction, "AvailableRoot/Entrance");
        Obj(attraction, "UnavailableRoot");
        var click = Clickable<ClickInteractionAttraction>(attraction, "Door", 5f, "Crosshair");
        click.tutorialID = SpeechBubble.TutorialID.ClickToEnter;
        click.attraction = attraction.AddComponent<Attraction>();
        click.attraction.sceneToLoad = Minigame.Name.Basket;
    }

    /// <summary>A component on a box straight ahead of the pointer, at depth z, on the given layer.</summary>
    static T Clickable<T>(GameObject root, string path, float z, string layer) where T : Component
    {
        var target = Obj(root, path);
        target.transform.position = new Vector3(0f, 1f, z);
        target.layer = LayerMask.NameToLayer(layer);
        target.AddComponent<BoxCollider>();
        return target.AddComponent<T>();
    }

    static void UIBoard(GameObject root, string path)
    {
        Add<Animator>(root, path);
        Add<UIBoard>(root, path);
    }

    static bool Shown(GameObject root, string path)
    {
        // Fails if the path has no UIBoard, because Obj creates missing children without
        // components.
        return Obj(root, path).GetComponent<UIBoard>().IsShowing();
    }

    /// <summary>The child at path, made (with its parents) if missing.</summary>
    internal static GameObject Obj(GameObject root, string path)
    {
        var current = root.transform;
        foreach (var name in path.Split('/'))
        {
            // Each name is looked up under the current level and made through Boot.Child when
            // missing; for "Menus/PlayerNumberPick/Two", any of the three levels that doesn't
            // exist is created.
            current = current.Find(name) ?? Boot.Child(current.gameObject, name).transform;
        }
        return current.gameObject;
    }

    internal static T Add<T>(GameObject root, string path) where T : Component
    {
        // Returns an existing component instead of adding a second one, so paths already set up by
        // UIBoard or earlier calls can be reused.
        return Obj(root, path).GetComponent<T>() ?? Obj(root, path).AddComponent<T>();
    }

    internal static string Text(GameObject root, string path)
    {
        // Uses Find directly, so unlike Obj it creates nothing and fails when the path is missing.
        return root.transform.Find(path).GetComponent<Text>().text;
    }

}
