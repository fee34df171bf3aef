/*
 * Passes trigger entries to the Attraction on the parent object. When a collider with a
 * PlayerAvatar enters and the attraction allows entry, the avatar runs its EnterAttraction
 * coroutine.
 */
using UnityEngine;

public class AttractionCollider : MonoBehaviour
{
    Attraction attraction;

    private void Awake()
    {
        attraction = EvbeDex.Find.ComponentOnGameObject<Attraction>(this, transform.parent.gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerAvatar playerAvatar = other.GetComponent<PlayerAvatar>();
        if (playerAvatar != null && attraction.PlayerCanEnter())
        {
            playerAvatar.StartCoroutine(playerAvatar.EnterAttraction(attraction));
        }
    }

}
