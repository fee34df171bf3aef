/*
 * Tracks a pass-and-play session in which several players take turns at the same minigame scene.
 * StartPassAndPlayMode sizes the score array and resets the turn index. On each turn,
 * AwaitPlayerReady records the scene name and SavePlayerScore fills the current slot.
 * RestartGameForNextPlayer then advances the index and either reloads that scene or returns to the
 * world. When the World scene loads while the mode is active, a coroutine reports either a
 * completed session with scores or a quit, then ends the mode.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EvbeDex;

public class PassAndPlay : SingletonBehavior<PassAndPlay>
{
    private bool passAndPlayModeActive;
    public bool PassAndPlayModeActive { get { return passAndPlayModeActive; } }

    /// <summary>
    /// One slot per player; a null slot means that player has not saved a score yet.
    /// </summary>
    private FinalScore[] playerScores;
    private int currentPlayerIndex;

    public object CurrentGameLevel { get; set; }
    private string currentGameSceneName;

    public override void Awake()
    {
        base.Awake();
        passAndPlayModeActive = false;
        Signals.sceneLoadedButNotActive.Dispatched += OnSceneLoaded;
    }

    private void OnSceneLoaded(string sceneName)
    {
        StartCoroutine(SceneLoadedCoroutine(sceneName));
    }

    private IEnumerator SceneLoadedCoroutine(string sceneName)
    {
        // Only reacts when World loads during an active session; any other scene load is ignored.
        if ("World" == sceneName && passAndPlayModeActive)
        {
            if (AllPlayersHasPlayed())
            {
                Debug.Log("Pass & Play session finished, final scores:");
                for (int i = 0; i < playerScores.Length; i++)
                {
                    Debug.Log("Player " + (i + 1) + " scored " + playerScores[i].TotalScore);
                }
                ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_session_complete", null, playerScores.Length, currentGameSceneName, CurrentGameLevel);
                // Waits frame by frame until a controller pointer instance exists before showing
                // the score screen.
                while (ControllerPointer.GetInstance() == null)
                {
                    yield return null;
                }
                PassAndPlayWorldController.Instance.DisplayEndOfSessionScore(playerScores);
            }
            else
            {
                // Reaching World with an empty slot means the session was left partway through the
                // minigame.
                ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_quit", "in_minigame", playerScores.Length, currentGameSceneName, CurrentGameLevel);
            }
            CancelPassAndPlay();
        }
    }

    public void CancelPassAndPlay()
    {
        Debug.Log("Ending Pass & Play session");
        passAndPlayModeActive = false;
    }

    private bool AllPlayersHasPlayed()
    {
        bool allHasBeenPlayed = true;
        for (int i = 0; i < playerScores.Length; i++)
        {
            if (playerScores[i] == null)
            {
                allHasBeenPlayed = false;
                break;
            }
        }
        return allHasBeenPlayed;
    }

    public void StartPassAndPlayMode(int numberOfPlayers)
    {
        ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_select_no_of_players", null, numberOfPlayers, null, null);

        Debug.Log("Started Pass & Play mode with " + numberOfPlayers + " players");
        passAndPlayModeActive = true;

        playerScores = new FinalScore[numberOfPlayers];
        currentPlayerIndex = 0;
        CurrentGameLevel = null;
    }

    public int GetCurrentPlayerNumber()
    {
        // The index is zero-based, so the first player is number 1.
        return currentPlayerIndex + 1;
    }

    public int GetAmountOfPlayers()
    {
        if (playerScores != null)
        {
            return playerScores.Length;
        }
        return 0;
    }

    public void AwaitPlayerReady(Action onDone)
    {
        currentGameSceneName = MinigameUI.Instance.minigameSceneName;
        int currentPlayerNumber = GetCurrentPlayerNumber();
        MinigameUI.Instance.AwaitPlayerReady(currentPlayerNumber, onDone);

        // Sent only on the first player's turn.
        if (currentPlayerIndex == 0)
        {
            ZangiefTracking.SendPassAndPlayEvents("rg_passandplay_minigame_select", null, playerScores.Length, currentGameSceneName, CurrentGameLevel);
        }
    }

    public void SavePlayerScore(FinalScore currentPlayerScore)
    {
        // Needs StartPassAndPlayMode to have created the array, and the index must be below the
        // player count.
        playerScores [currentPlayerIndex] = currentPlayerScore;
    }

    public void RestartGameForNextPlayer()
    {       
        // With 3 players, after the third turn the index becomes 3, which is not below 3, so the
        // world is shown and the World handler finds every slot filled.
        currentPlayerIndex++;
        if (currentPlayerIndex < playerScores.Length)
        {
            Universe.LoadScene(currentGameSceneName, true);
        }
        else
        {
            Universe.ShowWorld();
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Detaches the handler added in Awake, so the signal stops calling this destroyed
        // instance.
        Signals.sceneLoadedButNotActive.Dispatched -= OnSceneLoaded;
    }
}
