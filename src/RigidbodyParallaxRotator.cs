/*
 * Turns the Rigidbody to minus the angle about Z through MoveRotation, instead of setting the
 * transform directly.
 */
using EvbeDex;
using UnityEngine;

public class RigidbodyParallaxRotator : ParallaxRotator
{
    Rigidbody myRigidbody = null;

    private void Start()
    {
        myRigidbody = Find.ComponentOnGameObject<Rigidbody>(this);
    }

    public override void RotateToAngle(float angle)
    {
        myRigidbody.MoveRotation(Quaternion.Euler(Vector3.back * angle));
    }
}
