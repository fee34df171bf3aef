/*
 * Marks a ground surface as dirt road or grass and reports its physics values: zero forward
 * friction and drag for dirt road, 16 and 10 for grass.
 */
using UnityEngine;

public class TrackPhysicsType : MonoBehaviour {

    [SerializeField] private Type type;

    public enum Type {
        DirtRoad,
        Grass
    }


    public Type getGroundType() {
        return type;
    }

    public float GetForwardFriction() {
        if (type == Type.DirtRoad)
            return 0;
        else
            return 16;
    }

    public float GetDrag() {
        if (type == Type.DirtRoad)
            return 0;
        else
            return 10;
    }

}
