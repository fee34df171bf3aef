/*
 * Inspector-filled lookup of club and ball meshes, materials and sound-group prefixes by inventory
 * item ID, reachable through its singleton instance. GetClub and GetBall scan their array for the
 * first entry with the matching ID, so a later entry with a duplicate ID is never returned, and
 * they throw ArgumentException instead of returning null when no entry matches.
 */
using UnityEngine;
using System.Linq;
using System;
using EvbeDex;

public class GolfatchuEquipmentRegistry : SingletonBehavior<GolfatchuEquipmentRegistry> {
    [Serializable]
    public class ClubSpecification {
        public InventoryCatalogue.ItemID itemId;
        public Mesh mesh;
        public Material material;
        public string soundGroupPrefix;
    }

    [Serializable]
    public class BallSpecification {
        public InventoryCatalogue.ItemID itemId;
        public Mesh mesh;
        public Material material;
        public string soundGroupPrefix;
    }

    public ClubSpecification[] clubs;
    public BallSpecification[] balls;

    public ClubSpecification GetClub(InventoryCatalogue.ItemID itemId) {
        var club = clubs.FirstOrDefault(c => c.itemId == itemId);
        if (club == null) throw new ArgumentException(string.Format("No club with itemId {0} has been registered", itemId));
        return club;
    }

    public BallSpecification GetBall(InventoryCatalogue.ItemID itemId) {
        var ball = balls.FirstOrDefault(c => c.itemId == itemId);
        if (ball == null) throw new ArgumentException(string.Format("No ball with itemId {0} has been registered", itemId));
        return ball;
    }

}
