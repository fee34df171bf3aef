/*
 * Declares the game's static signals. Each has a numeric id and uses the local queue, and other
 * scripts dispatch or subscribe to them. StartGame dispatches IntroductionStart and GameStart,
 * WaveTarget dispatches OnScoreUpdated and TicketTarget listens to OnFinalWaveStarted. The generic
 * argument gives each signal's payload type.
 */
using BelvaNia;
using UnityEngine;

public class TinderTownSignals
{
   [System.Serializable]
   public struct ScoreUpdatedParams
   {
      public int score;
      public WaveTarget.Type type;
      public string objectName;
      public ScoreUpdatedParams(WaveTarget.Type targetType, int targetScore, string newObjectName)
      {
         score= targetScore;
         type = targetType;
         objectName= newObjectName;
      }
   }

   /// <summary>
   /// The ids run consecutively from 1000 to 1013, one per signal in this class.
   /// </summary>
   public static readonly Signal IntroductionStart = new Signal(1000, Signals.localQueue);
   public static readonly Signal GameStart = new Signal(1001, Signals.localQueue);
   public static readonly Signal<FinalScore> GameFinished = new Signal<FinalScore>(1002, Signals.localQueue);
   public static readonly Signal<int> OnWaveStarted = new Signal<int>(1003, Signals.localQueue);
   public static readonly Signal<int> OnWaveCompleted = new Signal<int>(1004, Signals.localQueue);
   public static readonly Signal<ScoreUpdatedParams> OnScoreUpdated = new Signal<ScoreUpdatedParams>(1005, Signals.localQueue);
   public static readonly Signal OnFinalWaveStarted = new Signal(1006, Signals.localQueue);
   public static readonly Signal OnFinalWaveCompleted = new Signal(1007, Signals.localQueue);
   public static readonly Signal OnInfiniteAmmoStarted = new Signal(1008, Signals.localQueue);
   public static readonly Signal OnInfiniteAmmoEnded = new Signal(1009, Signals.localQueue);
   public static readonly Signal outOfWater = new Signal(1010, Signals.localQueue);
   public static readonly Signal forcedWaterReplenishStarted = new Signal(1011, Signals.localQueue);
   public static readonly Signal forcedWaterReplenishStopped = new Signal(1012, Signals.localQueue);
   public static readonly Signal<float> waterLevelFractionChanged = new Signal<float>(1013, Signals.localQueue);
}
