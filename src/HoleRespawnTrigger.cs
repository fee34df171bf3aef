/*
 * When an object tagged Player enters this trigger, its CarBall's fall respawn point becomes
 * RespawnPos.
 */
using UnityEngine;
using EvbeDex;

public class HoleRespawnTrigger : MonoBehaviour
{
    public Transform RespawnPos;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Find.ComponentOnGameObject<CarBall>(this, other.gameObject).SetFallRespawnPoint(RespawnPos);
        }
    }
}
