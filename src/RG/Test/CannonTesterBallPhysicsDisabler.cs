/*
 * Test helper for a launched ball that shuts its physics down once the ball is done. That happens
 * when it falls below y -4, which also leaves a marker line, or when it has run longer than
 * physicsTimeToLive and is nearly still.
 */
using UnityEngine;

namespace RG.Test
{
    public class CannonTesterBallPhysicsDisabler : MonoBehaviour
    {
        private Rigidbody rbody;
        private Collider coll;
        public float physicsTimeToLive = 2.0f;
        private float counterSeconds = 0.0f;

        public Color VerticalLineColor { get; set; }
        public Material TestMaterial { get; set; }

        // Use this for initialization
        void Awake()
        {
            rbody = gameObject.GetComponent<Rigidbody>();
            coll = gameObject.GetComponent<Collider>();
        }

        // Update is called once per frame
        void Update()
        {
            counterSeconds += Time.deltaTime;
            if (transform.position.y < -4f)
            {
                AddVerticalLine();
                Disable();
            }
            // Speed is checked only after the time limit, so a ball that pauses briefly early on
            // keeps simulating.
            if (counterSeconds > physicsTimeToLive)
            {
                // check for slow speed already
                if (rbody.velocity.magnitude < 0.01f)
                {
                    Disable();
                }
            }
        }

        private void AddVerticalLine()
        {
            // Draws a 10-unit upward line from where the ball fell, using the externally set
            // material and colour at width 0.01.
            var lRend = gameObject.AddComponent<LineRenderer>();
            lRend.material = TestMaterial;
            lRend.SetPosition(0, transform.position);
            lRend.SetPosition(1, transform.position + new Vector3(0f, 10f, 0f));
            lRend.startWidth = lRend.endWidth = 0.01f;
            lRend.startColor = lRend.endColor = VerticalLineColor;
        }

        /// <summary>
        /// Shuts off all cost-heavy things and destroys itself
        /// </summary>
        private void Disable()
        {
            // A trigger collider and a kinematic body stop collisions and simulation; destroying
            // this component ends the per-frame checks.
            coll.isTrigger = true;
            rbody.isKinematic = true;
            ShadowProjector proj = GetComponent<ShadowProjector>();
            Destroy(proj);
            Destroy(this);
        }
    }
}
