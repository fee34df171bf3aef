/*
 * Keeps the full prize list and, once this object's scene has loaded, builds a filtered list of
 * the prizes the player's progression allows, then dispatches PrizePoolReady. DrawNextFromAll
 * walks the full list round-robin regardless of availability. DrawRandomFromAvailable picks
 * uniformly from the filtered list and needs that setup to have found at least one prize.
 */
using UnityEngine;
using System.Collections.Generic;

using EvbeDex;

public class PrizePool : SingletonBehavior<PrizePool>
{
    [SerializeField] private PrizeDefinition[] prizes;
    private List<PrizeDefinition> availablePrizes;
    private int index;

    public override void Awake()
    {
        base.Awake();

        index = 0;

        Signals.sceneLoaded.Dispatched += OnSceneLoaded;
    }

    private void OnSceneLoaded(string sceneName)
    {
        if (sceneName == gameObject.scene.name)
        {
            SetupPrizePool();
        }
    }

    private void SetupPrizePool()
    {
        availablePrizes = new List<PrizeDefinition>();

        var progression = EvbeDex.SingletonBehavior<Progression>.Instance;

        // The loop's index is local and leaves the draw cursor field untouched.
        for (int index = 0; index < prizes.Length; index++)
        {
            var prize = prizes[index];

            ItemCategory category = ItemCatalogue.GetCategory(prize.itemID);
            Minigame.Name attraction = ItemCatalogue.GetMinigame(prize.itemID);

            // A prize joins at most once: when it is consumable and consumables are allowed, when
            // it is a head customization item and vanity items are allowed, or otherwise when it
            // belongs to an unlocked minigame.
            if (category == ItemCategory.Consumable && progression.IsConsumablesAllowed())
            {
                availablePrizes.Add(prize);
            }
            else if (category == ItemCategory.HeadCustomizationItems && progression.IsVanityItemsAllowed())
            {
                availablePrizes.Add(prize);
            }
            else if (attraction != Minigame.Name.None && !progression.IsAttractionLocked(attraction))
            {
                availablePrizes.Add(prize);
            }
        }

        PsyduckSignals.PrizePoolReady.Dispatch();
    }

    public PrizeDefinition DrawNextFromAll()
    {
        PrizeDefinition prize = prizes[index];

        index++;
        // Wraps to 0, so with three prizes the draws return 0, 1, 2, 0, and so on.
        if (index >= prizes.Length)
        {
            index = 0;
        }

        return prize;
    }

    public PrizeDefinition DrawRandomFromAvailable()
    {
        return availablePrizes[Random.Range(0, availablePrizes.Count)];
    }

    public override void OnDestroy()
    {
        Signals.sceneLoaded.Dispatched -= OnSceneLoaded;

        base.OnDestroy();
    }
}
