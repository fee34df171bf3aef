/*
 * Keeps a SpringJoint that ties this object to a rigidbody under its parent. The joint is
 * destroyed on disable and rebuilt on the next enable.
 */
using UnityEngine;

public class SpringJointController : MonoBehaviour {

    private SpringJoint springJointJello;
    [SerializeField]
    private Rigidbody hammerJelloPieceJoint;

    // Use this for initialization
    void Awake()
    {
        springJointJello = EvbeDex.Find.ComponentOnGameObject<SpringJoint>(this);
    }

    void OnEnable()
    {
        // Takes the first Rigidbody that Unity finds on the parent or its descendants. This may be
        // this object's own body.
        hammerJelloPieceJoint = transform.parent.gameObject.GetComponentInChildren<Rigidbody>();

        // A destroyed joint compares as null in Unity, so after OnDisable this branch creates a
        // new one. The first joint found in Awake keeps its own settings.
        if (!springJointJello)
        {
            gameObject.AddComponent<SpringJoint>();
            springJointJello = this.gameObject.GetComponent<SpringJoint>();
			springJointJello.spring = 500f;
            springJointJello.connectedBody = hammerJelloPieceJoint;
            springJointJello.maxDistance = 0f;
            springJointJello.minDistance = 0f;
			springJointJello.damper = 1f;
        }
    }

    void OnDisable()
    {
        Destroy(springJointJello);
    }
}
