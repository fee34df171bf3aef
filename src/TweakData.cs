/*
 * Holds the tuning numbers for ticket spawning and for the ticket bonuses each minigame gives by
 * score tier. All values are assigned in Start, and the private setters mean only this class sets
 * them. Each scored game has three thresholds paired with bonuses of 1, 4 and 9 tickets. Pidgey
 * Track keeps its thresholds per track in an array but shares one set of bonuses across tracks.
 */
using UnityEngine;
using EvbeDex;

public class TweakData : SingletonBehavior<TweakData>
{
	/// <summary>
	/// Three score thresholds for one Pidgey track; the array further down holds one of these per
	/// track.
	/// </summary>
	public struct PidgeyTrackBonusTiers
    {
        public int PidgeyScoreboardTier1Treshold;
        public int PidgeyScoreboardTier2Treshold;
        public int PidgeyScoreboardTier3Treshold;

        /// <summary>
        /// The arguments map in order to tiers 1, 2 and 3.
        /// </summary>
        public PidgeyTrackBonusTiers(int tier1, int tier2, int tier3)
        {
            this.PidgeyScoreboardTier1Treshold = tier1;
            this.PidgeyScoreboardTier2Treshold = tier2;
            this.PidgeyScoreboardTier3Treshold = tier3;
        }
    }

    //General
    public float WorldTicketSpawnCoolDown { get; private set; } 

    public float WorldTicketSpawnFirstDelay { get; private set; } 

    // MiniGolf
    public float MiniGolfTicketSpawnCoolDown { get; private set; } 

    public int MiniGolfScoreboardTier1Treshold { get; private set; } 
    public int MiniGolfScoreboardTier1TicketBonus { get; private set; }

    public int MiniGolfScoreboardTier2Treshold { get; private set; }
    public int MiniGolfScoreboardTier2TicketBonus { get; private set; }

    public int MiniGolfScoreboardTier3Treshold { get; private set; }
    public int MiniGolfScoreboardTier3TicketBonus { get; private set; }

    // Pidgey Track
    public float PidgeyTicketSpawnCoolDown { get; private set; }

	/// <summary>
	/// This is a public field rather than a property with a private setter, so any code can write
	/// to it. Start fills six entries at indices 0 to 5, and it is null until Start runs.
	/// </summary>
	public PidgeyTrackBonusTiers[] pidgeyTracksBonusTiers;


    public int PidgeyScoreboardTier1TicketBonus { get; private set; }

    public int PidgeyScoreboardTier2TicketBonus { get; private set; }
    
    public int PidgeyScoreboardTier3TicketBonus { get; private set; }

    // Tindertown
    public float TindertownTicketSpawnCoolDown { get; private set; }

    public float TindertownMaxConcurrentTickets { get; private set; }

    public int TindertownScoreboardTier1Treshold { get; private set; }
    public int TindertownScoreboardTier1TicketBonus { get; private set; }

    public int TindertownScoreboardTier2Treshold { get; private set; }
    public int TindertownScoreboardTier2TicketBonus { get; private set; }

    public int TindertownScoreboardTier3Treshold { get; private set; }
    public int TindertownScoreboardTier3TicketBonus { get; private set; }

    // Slowpoke
    public int SlowpokeScoreboardTier1Treshold { get; private set; }
    public int SlowpokeScoreboardTier1TicketBonus { get; private set; }
    
    public int SlowpokeScoreboardTier2Treshold { get; private set; }
    public int SlowpokeScoreboardTier2TicketBonus { get; private set; }
    
    public int SlowpokeScoreboardTier3Treshold { get; private set; }
    public int SlowpokeScoreboardTier3TicketBonus { get; private set; }

  // BasketCraft
    public float BasketTicketSpawnCoolDown { get; private set; }

    public int BasketScoreboardTier1Treshold { get; private set; }
    public int BasketScoreboardTier1TicketBonus { get; private set; }
    
    public int BasketScoreboardTier2Treshold { get; private set; }
    public int BasketScoreboardTier2TicketBonus { get; private set; }
    
    public int BasketScoreboardTier3Treshold { get; private set; }
    public int BasketScoreboardTier3TicketBonus { get; private set; }
    
  // Hammer
    public int HammerScoreboardTier1Treshold { get; private set; }
    public int HammerScoreboardTier1TicketBonus { get; private set; }
    
    public int HammerScoreboardTier2Treshold { get; private set; }
    public int HammerScoreboardTier2TicketBonus { get; private set; }
    
    public int HammerScoreboardTier3Treshold { get; private set; }
    public int HammerScoreboardTier3TicketBonus { get; private set; }
    
    /// <summary>
    /// Because these values are set in Start rather than declared inline, other code that reads
    /// them in its own Awake, or in a Start that runs earlier, sees zero defaults.
    /// </summary>
    private void Start()
    {
        // General
        WorldTicketSpawnCoolDown = 120f; 
        WorldTicketSpawnFirstDelay = 30f;
        
        // Minigolf
        MiniGolfTicketSpawnCoolDown = 9.5f;
        
        // MiniGolf's thresholds rise through 5000, 10000 and 20000 for bonuses of 1, 4 and 9. The
        // other scored games also rise from tier 1 to tier 3, each with its own thresholds.
        MiniGolfScoreboardTier1Treshold = 5000;
        MiniGolfScoreboardTier1TicketBonus = 1;
        MiniGolfScoreboardTier2Treshold = 10000;
        MiniGolfScoreboardTier2TicketBonus = 4;
        MiniGolfScoreboardTier3Treshold = 20000;
        MiniGolfScoreboardTier3TicketBonus = 9;
        
        // Pidgey
        PidgeyTicketSpawnCoolDown = 8;

        // These bonuses are shared by all six Pidgey tracks; only the thresholds differ from track
        // to track.
        PidgeyScoreboardTier1TicketBonus = 1;
        PidgeyScoreboardTier2TicketBonus = 4;
        PidgeyScoreboardTier3TicketBonus = 9;

        // Any index of 6 or more into pidgeyTracksBonusTiers throws IndexOutOfRangeException.
        int numTracks = 6;
        this.pidgeyTracksBonusTiers = new PidgeyTrackBonusTiers[numTracks];
        // Unlike the other games, Pidgey thresholds fall from tier 1 to tier 3; track 0 uses 26,
        // 22 and 19, and tracks 1 and 2 share identical values.
        pidgeyTracksBonusTiers[0] = new PidgeyTrackBonusTiers( 26, 22,19 );
        pidgeyTracksBonusTiers[1] = new PidgeyTrackBonusTiers( 23, 19,15 );
        pidgeyTracksBonusTiers[2] = new PidgeyTrackBonusTiers(23, 19,15);
        pidgeyTracksBonusTiers[3] = new PidgeyTrackBonusTiers(24, 20,16);
        pidgeyTracksBonusTiers[4] = new PidgeyTrackBonusTiers(27, 24,22);
        pidgeyTracksBonusTiers[5] = new PidgeyTrackBonusTiers(29, 24,20);
        
        // Tindertown
        TindertownTicketSpawnCoolDown = 10.25f;
        TindertownMaxConcurrentTickets = 1;

        // Tindertown repeats MiniGolf's numbers exactly: thresholds of 5000, 10000 and 20000 for
        // 1, 4 and 9 tickets.
        TindertownScoreboardTier1Treshold = 5000;
        TindertownScoreboardTier1TicketBonus = 1;

        TindertownScoreboardTier2Treshold = 10000;
        TindertownScoreboardTier2TicketBonus = 4;

        TindertownScoreboardTier3Treshold = 20000;
        TindertownScoreboardTier3TicketBonus = 9;

        // Slowpoke
        SlowpokeScoreboardTier1Treshold = 12000;
        SlowpokeScoreboardTier1TicketBonus = 1;
        
        SlowpokeScoreboardTier2Treshold = 20000;
        SlowpokeScoreboardTier2TicketBonus = 4;
        
        SlowpokeScoreboardTier3Treshold = 37000;
        SlowpokeScoreboardTier3TicketBonus = 9;

        // BasketCraft
        BasketTicketSpawnCoolDown = 7.0f;

        BasketScoreboardTier1Treshold = 10000;
        BasketScoreboardTier1TicketBonus = 1;
        
        BasketScoreboardTier2Treshold = 20000;
        BasketScoreboardTier2TicketBonus = 4;
        
        BasketScoreboardTier3Treshold = 32000;
        BasketScoreboardTier3TicketBonus = 9;
        
        // Hammer
        HammerScoreboardTier1Treshold = 2000;
        HammerScoreboardTier1TicketBonus = 1;
        
        HammerScoreboardTier2Treshold = 10000;
        HammerScoreboardTier2TicketBonus = 4;
        
        // Hammer has the widest spread of thresholds, from 2000 up to 80000, with the same 1, 4
        // and 9 bonuses.
        HammerScoreboardTier3Treshold = 80000;
        HammerScoreboardTier3TicketBonus = 9;
    }
}
