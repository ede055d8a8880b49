// Stand-in for Unity's UnityEngine.Rigidbody (plain: velocity and added forces move it each step; no gravity, no contacts), written from this project's callers.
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
        Vector3 accel, dv, angAccel, dw;
        internal Vector3 lastForce, lastTorque;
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
                case ForceMode.Force: accel += f / mass; break;
                case ForceMode.Acceleration: accel += f; break;
                case ForceMode.Impulse: dv += f / mass; break;
                default: dv += f; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: angAccel += t / mass; break;
                case ForceMode.Acceleration: angAccel += t; break;
                case ForceMode.Impulse: dw += t / mass; break;
                default: dw += t; break;
            }
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(p - worldCenterOfMass, f), mode);
        }

        internal void Integrate(float dt)
        {
            lastForce = (accel + dv / dt) * mass; lastTorque = (angAccel + dw / dt) * mass;
            if (isKinematic || sleeping) { accel = dv = angAccel = dw = Vector3.zero; return; }
            velocity = (velocity + accel * dt + dv) * Mathf.Max(0, 1 - drag * dt);
            angularVelocity = (angularVelocity + angAccel * dt + dw) * Mathf.Max(0, 1 - angularDrag * dt);
            accel = dv = angAccel = dw = Vector3.zero;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            if (freezeRotation || (c & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) angularVelocity = Vector3.zero;
            if (velocity != Vector3.zero) transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }
}
