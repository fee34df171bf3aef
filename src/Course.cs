/*
 * Describes one course: its tee, hole, flag area, pickup cluster, colliders and look zones.
 * VerifyComponents fills any unset reference from children and runs before IsValid and SetState,
 * so both work on filled-in data. Added look zones stack, and LookTarget points at the newest one,
 * or at the hole when none remain. SetState switches all these parts on or off together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Course : MonoBehaviour
{
    public int par = 1;
    public Transform hole;
    public GolfFlagArea flagComponent;
    public Transform teePos;
    public LookZone[] lookZones;
    public List<LookZone> currentZones;
    public GolfatchuPickupCluster cluster;
    /// <summary>
    /// Cached once non-empty, so children added later are not picked up; GetComponentsInChildren
    /// without includeInactive also skips inactive children.
    /// </summary>
    private Collider[] allColliders;

    public Vector3 LookTarget
    {
        get
        {
            // Newest zone wins: after adding A then B the target is B's, and removing B falls back
            // to A.
            if (currentZones.Count > 0)
                return currentZones[currentZones.Count - 1].lookTarget.position;
            else
                return hole.transform.position;
        }
    }

    public void Awake()
    {
        VerifyComponents();
    }

    void Reset()
    {
        VerifyComponents();
    }

    void VerifyComponents()
    {
        if (hole == null)
        {
            hole = EvbeDex.Find.ChildTransformByName(this, "Hole");
        }
        if(flagComponent == null)
        {
            flagComponent = GetComponentInChildren<GolfFlagArea>();
        }
        if (teePos == null)
        {
            teePos = EvbeDex.Find.ChildTransformByName(this, "Tee");
        }
        if (allColliders == null || allColliders.Length == 0)
        {
            allColliders = GetComponentsInChildren<Collider>();
        }
        // Only look zones found here get their colliders forced to triggers; zones assigned in the
        // inspector are left as they are.
        if (lookZones == null || lookZones.Length == 0)
        {
            lookZones = GetComponentsInChildren<LookZone>();
            for (int i = 0; i < lookZones.Length; i++)
            {
                lookZones[i].GetComponent<Collider>().isTrigger = true;
            }
        }
        if (cluster == null)
        {
            cluster = GetComponentInChildren<GolfatchuPickupCluster>();
        }
    }

    public bool IsValid()
    {
        VerifyComponents();
        // Only hole, tee and at least one collider are required; flag, look zones and cluster are
        // optional.
        return hole != null && teePos != null && allColliders != null && allColliders.Length > 0;
    }

    public void AddLookZoneToList(LookZone newZone)
    {
        // Adds without a duplicate check, so a zone added twice needs two removals.
        currentZones.Add(newZone);
    }

    public void RemoveLookZoneFromList(LookZone oldZone)
    {
        // List.Remove drops only the first match.
        if (currentZones.Contains(oldZone))
            currentZones.Remove(oldZone);
    }

    void OnDrawGizmos()
    {
        if (teePos != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(teePos.position, 0.1f);
        }
        if (hole != null)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(hole.position, 0.1f);
        }
    }

    public void SetState(bool active)
    {
        VerifyComponents();
        for (int i = 0; i < lookZones.Length; i++)
        {
            lookZones[i].gameObject.SetActive(active);
        }
        for (int i = 0; i < allColliders.Length; i++)
        {
            allColliders[i].enabled = active;
        }
        if (flagComponent != null)
        {
            flagComponent.active = active;
        }
        if (cluster != null)
        {
            cluster.SetStatus(active);
        }
    }
}
