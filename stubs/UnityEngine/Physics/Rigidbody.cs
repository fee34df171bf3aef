// Stand-in for the Unity engine (UnityEngine.Rigidbody): velocity integrated in fixed steps under
// gravity and drag, force modes, spin, and sleeping when the body has rested for a while.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        const float WakeTime = 0.4f;

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;

        Vector3 velocityValue, angularValue;
        Vector3 accel, deltaV, angularAccel;
        float maxAngular = 7f;
        float sleepEnergy = 0.005f;
        bool sleeping;
        float restTime;
        Vector3 lastPosition;
        Quaternion lastRotation;
        Quaternion? targetRotation;

        public Vector3 velocity
        {
            get { return velocityValue; }
            set
            {
                velocityValue = value;
                if (value != Vector3.zero) Wake();
            }
        }

        public Vector3 angularVelocity
        {
            get { return angularValue; }
            set
            {
                angularValue = value;
                if (value != Vector3.zero) Wake();
            }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = Math.Max(value, 0f); }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set
            {
                m_UseGravity = value;
                Wake();
            }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                if (m_IsKinematic == value) return;
                m_IsKinematic = value;
                if (value)
                {
                    velocityValue = angularValue = Vector3.zero;
                    ClearForces();
                }
                else
                {
                    Wake();
                }
            }
        }

        public float maxAngularVelocity
        {
            get { return maxAngular; }
            set { maxAngular = Math.Max(value, 0f); }
        }

        /// <summary>Mass-normalized kinetic energy below which the body falls asleep.</summary>
        public float sleepThreshold
        {
            get { return sleepEnergy; }
            set { sleepEnergy = Math.Max(value, 0f); }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: accel += force / m_Mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / m_Mass; break;
                default: deltaV += force; break;
            }
            if (force != Vector3.zero) Wake();
        }

        public void AddTorque(Vector3 torque)
        {
            if (m_IsKinematic) return;
            // The inertia is one number for all axes, taken from a solid ball the size of the
            // colliders' bounds. Unity instead uses a per-axis inertia tensor derived from the
            // colliders' shapes.
            angularAccel += torque / (m_Mass * InertiaPerMass());
            if (torque != Vector3.zero) Wake();
        }

        public void MoveRotation(Quaternion rot)
        {
            targetRotation = rot;
        }

        public void Sleep()
        {
            velocityValue = angularValue = Vector3.zero;
            ClearForces();
            sleeping = true;
            restTime = WakeTime;
            Remember();
        }

        public bool IsSleeping()
        {
            return sleeping;
        }

        internal void Wake()
        {
            sleeping = false;
            restTime = 0f;
        }

        internal bool dynamic
        {
            get { return !m_IsKinematic; }
        }

        internal bool awake
        {
            get { return !m_IsKinematic && !sleeping; }
        }

        /// <summary>Velocity as the solver sees it: kinematic bodies are pushed around by their transform.</summary>
        internal Vector3 solverVelocity
        {
            get { return m_IsKinematic ? Vector3.zero : velocityValue; }
            set { velocityValue = value; }
        }

        void ClearForces()
        {
            accel = deltaV = angularAccel = Vector3.zero;
        }

        void Remember()
        {
            lastPosition = transform.position;
            lastRotation = transform.rotation;
        }

        /// <summary>Rotational inertia divided by mass, from the size of the body's colliders (a solid ball of that size).</summary>
        float InertiaPerMass()
        {
            bool any = false;
            var b = new Bounds();
            foreach (var c in GetComponentsInChildren<Collider>())
            {
                if (c.attachedBody != this) continue;
                if (any) b.Encapsulate(c.bounds);
                else b = c.bounds;
                any = true;
            }
            if (!any) return 1f;
            float r = (b.extents.x + b.extents.y + b.extents.z) / 3f;
            return Math.Max(0.4f * r * r, 1e-4f);
        }

        internal void Integrate(float dt)
        {
            var t = transform;
            if (targetRotation.HasValue)
            {
                t.rotation = targetRotation.Value;
                targetRotation = null;
            }
            if (m_IsKinematic) return;
            if (sleeping && (t.position != lastPosition || !Same(t.rotation, lastRotation))) Wake();
            if (sleeping)
            {
                ClearForces();
                return;
            }
            var v = velocityValue + deltaV + (accel + (m_UseGravity ? Physics.gravity : Vector3.zero)) * dt;
            v *= 1f / (1f + m_Drag * dt);
            var w = (angularValue + angularAccel * dt) * (1f / (1f + m_AngularDrag * dt));
            if (w.magnitude > maxAngular) w = w.normalized * maxAngular;
            ClearForces();
            velocityValue = v;
            angularValue = w;
            t.position += v * dt;
            float speed = w.magnitude;
            if (speed > 1e-6f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
        }

        static bool Same(Quaternion p, Quaternion q)
        {
            return Math.Abs(p.x * q.x + p.y * q.y + p.z * q.z + p.w * q.w) > 1f - 1e-6f;
        }

        /// <summary>After contacts are solved: count rest time and fall asleep once it lasted long enough.</summary>
        internal void UpdateSleep(float dt)
        {
            if (!m_IsKinematic && !sleeping)
            {
                float energy = 0.5f * velocityValue.sqrMagnitude;
                if (angularValue != Vector3.zero) energy += 0.5f * InertiaPerMass() * angularValue.sqrMagnitude;
                restTime = energy < sleepEnergy ? restTime + dt : 0f;
                if (restTime >= WakeTime - 1e-5f)
                {
                    velocityValue = angularValue = Vector3.zero;
                    sleeping = true;
                }
            }
            Remember();
        }

        internal override void Activated()
        {
            Remember();
            Physics.Register(this);
        }

        internal override void Deactivated()
        {
            Physics.Unregister(this);
        }

        internal override void Destroyed()
        {
            Physics.Unregister(this);
        }
    }
}
