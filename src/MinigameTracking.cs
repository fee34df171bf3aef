/*
 * Sends minigame analytics events named after the running game, such as rg_game_started_ followed
 * by the game name. GameStarted records the game, level and start time, while LevelStarted and
 * GameCompleted update the level and sublevel. Every event reads this shared state through
 * CreateGameEvent. Durations are the real time since GameStarted or LevelStarted, and Abort sends
 * a level abort and then a game abort.
 */
using static EvbeDex.Tracking;
using UnityEngine;
using EvbeDex;

public class MinigameTracking : EvbeDex.SingletonBehavior<MinigameTracking>
{
    Minigame.Name? minigameID = null;
    string minigameName;
    /// <summary>
    /// int.MinValue marks an unset level or sublevel; CreateGameEvent leaves sublevel out while it
    /// is unset.
    /// </summary>
    int level = int.MinValue;
    int sublevel = int.MinValue;

    float gameStartTime = float.NaN;
    float sublevelStartTime = float.NaN;

    public void GameStarted(Minigame.Name gameID, int level)
    {
        gameStartTime = Time.realtimeSinceStartup;
        // Until LevelStarted runs for this game, level durations come out as NaN.
        sublevelStartTime = float.NaN;

        this.minigameID = gameID;
        this.minigameName = gameID.ToString();
        this.level = level;
        this.sublevel = int.MinValue;

        TrackingEvent ev = CreateGameEvent("rg_game_started");
        ev.Submit();
    }

    public void GameCompleted(Minigame.Name gameID, int level, int sublevel, FinalScore score, bool? playerWon = null, float? winDelta = null)
    {
        this.level = level;
        this.sublevel = sublevel;

        TrackingEvent ev = CreateGameEvent("rg_game_completed");
        AddScoreParameters(ev, score);
        // Example: GameStarted at 100 s and completion at 160 s gives a duration of 60.
        ev.AddParameter("duration", Time.realtimeSinceStartup - gameStartTime);

        // Each optional result is added only when it is passed, so a game without a winner sends
        // neither parameter.
        if (playerWon != null)
        {
            ev.AddParameter("player_won", playerWon.Value);
        }
        if (winDelta != null)
        {
            ev.AddParameter("player_won_delta", winDelta.Value);
        }

        ev.Submit();
    }

    public void LevelStarted(Minigame.Name gameID, int level, int sublevel)
    {
        sublevelStartTime = Time.realtimeSinceStartup;
        this.level = level;
        this.sublevel = sublevel;
        CreateGameEvent("rg_level_started").Submit();
    }

    public void LevelCompleted(Minigame.Name gameID, int level, int sublevel)
    {
        CreateGameEvent("rg_level_completed")
        .AddParameter("duration", Time.realtimeSinceStartup - sublevelStartTime)
        .Submit();
    }

    public bool IsGameStarted()
    {
        // minigameID is only ever set in this class and never cleared, so this stays true after
        // the first GameStarted.
        return minigameID != null;
    }

    public void Abort()
    {
        CreateGameEvent("rg_level_aborted")
        .AddParameter("duration", Time.realtimeSinceStartup - sublevelStartTime)
        .Submit();

        CreateGameEvent("rg_game_aborted")
        .AddParameter("duration", Time.realtimeSinceStartup - gameStartTime)
        .Submit();
    }

    TrackingEvent CreateGameEvent(string eventPrefix)
    {
        TrackingEvent ev;
        if (IsGameStarted())
        {
            ev = Tracking.Track(eventPrefix + "_" + minigameName);
            ev.AddParameter("level", level);

            if (sublevel != int.MinValue)
            {
                ev.AddParameter("sublevel", sublevel);
            }
        }
        else
        {
            // Without a started game the event is still sent, with the suffix _unknown, and a
            // separate rg_error event records the failed call.
            string errorMessage = "Could not track event \"" + eventPrefix + "\" as no game has been started";
            Debug.LogWarning(errorMessage);
            Tracking.Track("rg_error")
            .AddParameter("description", errorMessage)
            .Submit();

            ev = Tracking.Track(eventPrefix + "_unknown");
        }

        ev.AddParameter("tickets_current", Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA));
        return ev;
    }

    TrackingEvent AddScoreParameters(TrackingEvent ev, FinalScore score)
    {
        ev.AddParameter("score", score.TotalScore);
        ev.AddParameter("tickets_collected", score.TicketsCollected);
        ev.AddParameter("tickets_bonus", score.BonusTickets);
        return ev;
    }
}
