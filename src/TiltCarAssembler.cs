/*
 * Builds a racer from a definition. The animal visual goes under the child "Ball" with its local
 * transform reset, and new particle pool and shadow instances are linked to the CarBall on that
 * ball. These links must be in place before CarBall.Start and PlayOnTrack, which read particlePool
 * and carBallShadow.
 */
using UnityEngine;

public class TiltCarAssembler : MonoBehaviour {

    public void SpawnFromDefinition(PidgeyCarDefinition definition, GameObject carShadowPrefab)
    {
        var animalGameObject = GameObject.Instantiate(definition.visualPrefab);
        animalGameObject.name = "Animal";

        var ball = EvbeDex.Find.ChildTransformByName(this, "Ball");

        var animalTransform = animalGameObject.transform;
        animalTransform.parent = ball;
        animalTransform.localScale = Vector3.one;
        animalTransform.localPosition = Vector3.zero;
        animalTransform.localRotation = Quaternion.identity;

        var particlePoolGameObject = GameObject.Instantiate(definition.racingParticlePool);
        var particlePool = EvbeDex.Find.ComponentOnGameObject<ParticlePool>(this, particlePoolGameObject);

        var carBall = EvbeDex.Find.ComponentOnGameObject<CarBall>(ball.transform);
        carBall.particlePool = particlePool;

        var carBallShadow = EvbeDex.Find.ComponentOnGameObject<CarBallShadow>(this, GameObject.Instantiate(carShadowPrefab));
        carBallShadow.targetToFollow = carBall.transform;
        carBall.carBallShadow = carBallShadow;
    }
}
