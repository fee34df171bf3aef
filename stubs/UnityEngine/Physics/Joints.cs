// Stand-in for the Unity engine (UnityEngine.HingeJoint, SpringJoint): held values only, the joints
// do not constrain their bodies.
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody))]
    public class HingeJoint : Component
    {
    }

    [RequireComponent(typeof(Rigidbody))]
    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 connectedAnchor;
        public float spring = 10f;
        public float damper = 0.2f;
        public float minDistance;
        public float maxDistance;
    }
}
