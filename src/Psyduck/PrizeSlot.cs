/*
 * A slot that shows one prize: when PrizePoolReady fires, or on request, it takes the next prize
 * from the pool's round-robin draw and puts that prize's image on the slot's material. Which prize
 * a slot gets depends on the order in which slots take draws, not on slotIndex.
 */
using UnityEngine;

using EvbeDex;

namespace Psyduck
{
    public class PrizeSlot : MonoBehaviour
    {
        public int slotIndex = -1; // SET BY EDITOR

        private PrizeDefinition prizeDefinition;

        private Material material;
        private Renderer myRenderer;

        public PrizeDefinition GetPrizeDefinition()
        {
            return prizeDefinition;
        }

        void Awake()
        {
            myRenderer = GetComponent<MeshRenderer>();
            // Renderer.material gives this renderer its own material instance, so texture changes
            // affect only this slot.
            material = myRenderer.material;

            PsyduckSignals.PrizePoolReady.Dispatched += OnPrizePoolReady;
        }

        private void OnPrizePoolReady()
        {
            prizeDefinition = SingletonBehavior<PrizePool>.Instance.DrawNextFromAll();

            RefreshPresentation();
        }

        public void DrawNewPrizeFromPool()
        {
            prizeDefinition = SingletonBehavior<PrizePool>.Instance.DrawNextFromAll();

            RefreshPresentation();
        }

        void RefreshPresentation()
        {
            material.mainTexture = prizeDefinition.image;
            myRenderer.material = material;
        }

        public void SetPrize(PrizeDefinition prize)
        {
            prizeDefinition = prize;
            RefreshPresentation();
        }

        void OnDestroy()
        {
            PsyduckSignals.PrizePoolReady.Dispatched -= OnPrizePoolReady;
        }
    } // class PrizeSlot
} // namespace Psyduck
