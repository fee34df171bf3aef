/*
 * Recorded run stored as an asset: the equipped car item, the root's local pose, and per-frame
 * local poses of the ball. Playback reads the frames as 60 per second.
 */
using EvbeDex;
using System;
using UnityEngine;

public class TiltCarReplay : ScriptableObject
{
    [Serializable]
    public class Keyframe
    {
        public float timeStampStart;
        public float timeStampEnd;
        public Vector3 ballLocalPosition;
        public Quaternion ballLocalRotation;
    }

    public InventoryCatalogue.ItemID equippedItem;
    public Vector3 rootLocalPosition;
    public Quaternion rootLocalRotation;
    public Keyframe[] frames;
}
