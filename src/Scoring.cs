/*
 * Settles ticket rewards, then shows the board. When a forced spin applies, it tops up the
 * currency and sets the door tickets. It then uses up one frenzy item for a x2 multiplier, credits
 * TotalTickets to the door count and the inventory, and saves the score in pass-and-play mode
 * before calling Scoreboard.Run.
 */
using UnityEngine;
using EvbeDex;

public class Scoring
{
    public Scoring()
    {
    }

    public static void CalculateAndShowFinalScore(FinalScore score, Minigame.Name minigameName, int level)
    {
        Progression progression = SingletonBehavior<Progression>.Instance;
        if (progression.ShouldForcePsyduckSpinAvailable())
        {
            int itemCount = Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA);
            // Example: 10 required with 7 held adds 3; with 12 held nothing is added and the door
            // count becomes 12.
            int difference = PsyduckAttraction.TicketsRequiredToSpin - itemCount;
            if (difference > 0)
            {
                Inventory.Instance.AddItem(InventoryCatalogue.ItemID.UniverseCurrencyA, difference);
                itemCount = Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA);
            }

            PsyduckAttraction.SetDoorTickets(itemCount);
        }

        int tixFrenzy = 1;
        // Exactly one frenzy item is used up per game, and only if one could be removed.
        if (Inventory.Instance.TryRemoveItem(InventoryCatalogue.ItemID.UniverseTicketFrenzy, 1))
        {
            tixFrenzy = 2;
        }
        // Set before the board reads it in UpdateTicketRewardMultiplier.
        score.TicketRewardMultiplier = tixFrenzy;

        int total = score.TotalTickets;
        if (score.TotalTickets != 0)
        {
            PsyduckAttraction.AddDoorTickets(total);
            Inventory.Instance.AddItem(InventoryCatalogue.ItemID.UniverseCurrencyA, total);
        }

        PassAndPlay pap = EvbeDex.SingletonBehavior<PassAndPlay>.Instance;
        if (pap.PassAndPlayModeActive)
        {
            pap.SavePlayerScore(score);
            // Confirm-quit is turned on only in pass-and-play mode.
            SingleInstanceBehavior<MinigameUI>.Instance.useConfirmQuit = true;
        }
        else
        {
            SingleInstanceBehavior<MinigameUI>.Instance.useConfirmQuit = false;
        }

        SingleInstanceBehavior<Scoreboard>.Instance.Run(score, minigameName, level);
    }
}
