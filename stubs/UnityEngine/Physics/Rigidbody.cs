// Stand-in for Unity's UnityEngine.Rigidbody (plain: gravity, the forces that code adds and those passed through its joints move it each step, and it turns about the edge it tips over; inertia as data), written from this project's callers.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass, inertiaTensor = Vector3.one;
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7, sleepThreshold = 0.005f;
        public bool isKinematic, useGravity = true, detectCollisions = true, freezeRotation;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        internal Vector3 force, torque, impulse, angImpulse;   // world forces (N) and impulses (N.s) added since the last step
        internal Vector3 lastForce, lastTorque;
        internal Rigidbody root;   // the body that its joints fix it to (itself if none), set each step
        internal Vector3 shove, shoveat, tipw, pivot;   // sideways pushes (N.s) and where; its tipping about the edge it stands on (pivot, local)
        internal bool bearing;   // something bore it in the last step
        bool sleeping;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
        public void ResetCenterOfMass() => centerOfMass = Vector3.zero;
        public Vector3 GetPointVelocity(Vector3 p) => velocity + Vector3.Cross(angularVelocity, p - worldCenterOfMass);

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: impulse += f; break;
                default: impulse += f * mass; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += Vector3.Scale(t, inertiaTensor); break;
                case ForceMode.Impulse: angImpulse += t; break;
                default: angImpulse += Vector3.Scale(t, inertiaTensor); break;
            }
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(p - worldCenterOfMass, f), mode == ForceMode.Acceleration ? ForceMode.Force : mode == ForceMode.VelocityChange ? ForceMode.Impulse : mode);
        }

        // A body fixed to another hands it its forces and torques (those of its forces about the other's centre too)
        internal void PassTo(Rigidbody r)
        {
            Vector3 arm = worldCenterOfMass - r.worldCenterOfMass;
            r.force += force; r.impulse += impulse;
            r.torque += torque + Vector3.Cross(arm, force); r.angImpulse += angImpulse + Vector3.Cross(arm, impulse);
            force = torque = impulse = angImpulse = Vector3.zero;
            velocity = r.velocity; angularVelocity = r.angularVelocity;
        }

        // The velocities from gravity and the forces on the whole (its mass: its own and that of the bodies fixed to it)
        internal void Accelerate(float dt, float totalmass)
        {
            if (!isKinematic && !sleeping)
            {
                velocity = (velocity + ((useGravity ? Physics.gravity : Vector3.zero) + force / totalmass) * dt + impulse / totalmass) * Mathf.Max(0, 1 - drag * dt);
                var dw = torque * dt + angImpulse;
                angularVelocity = (angularVelocity + new Vector3(dw.x / inertiaTensor.x, dw.y / inertiaTensor.y, dw.z / inertiaTensor.z)) * Mathf.Max(0, 1 - angularDrag * dt);
                if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            }
            force = torque = impulse = angImpulse = Vector3.zero;
        }

        internal void Move(float dt)
        {
            if (isKinematic || sleeping) return;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            if (freezeRotation || (c & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0;
            if (freezeRotation || (c & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0;
            if (freezeRotation || (c & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
            if (velocity != Vector3.zero) transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
            w = tipw.magnitude;
            if (w > 0)
            {
                Vector3 o = transform.TransformPoint(pivot);
                Quaternion q = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, tipw / w);
                transform.rotation = q * transform.rotation;
                transform.position = o + q * (transform.position - o);
            }
        }
    }
}
