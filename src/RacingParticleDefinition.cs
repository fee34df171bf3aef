/*
 * Tags a pooled particle system with its type and a spawn offset; CarBall uses the offset's y as
 * the height above the ball.
 */
using UnityEngine;

public class RacingParticleDefinition : MonoBehaviour {

    public enum Type { Dirt, Grass, BoostTrail, BoostStart }

    public Type type;
    public Vector3 spawnDiscplacement;
}
