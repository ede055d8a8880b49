// Stand-in for Unity's joints (plain: data, a hinge motor or spring turns its body about the axis, the joint breaks when the force on its body passes breakForce; Physics passes a joined body's forces to the body it is joined to and rolls motorised wheels), written from this project's callers.
namespace UnityEngine
{
    public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }
    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct JointLimits { public float min, max, bounciness, bounceMinVelocity, contactDistance; }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, axis = Vector3.right, connectedAnchor;
        public bool autoConfigureConnectedAnchor = true, enableCollision, enablePreprocessing = true;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity, massScale = 1, connectedMassScale = 1;
        /// <summary>
        /// This is the last force on the joint's own body, not the force the joint applies as in
        /// Unity.
        /// </summary>
        public Vector3 currentForce { get { var rb = GetComponent<Rigidbody>(); return rb ? rb.lastForce : Vector3.zero; } }
        public Vector3 currentTorque { get { var rb = GetComponent<Rigidbody>(); return rb ? rb.lastTorque : Vector3.zero; } }

        internal virtual void Step(float dt)
        {
            float f = currentForce.magnitude, t = currentTorque.magnitude;
            if (f > breakForce || t > breakTorque)
            {
                gameObject.SendMessage("OnJointBreak", Mathf.Max(f, t), SendMessageOptions.DontRequireReceiver);
                Destroy(this);
            }
        }
    }

    public class FixedJoint : Joint { }
    public class SpringJoint : Joint { public float spring = 10, damper = 0.2f, minDistance, maxDistance, tolerance = 0.025f; }
    public class CharacterJoint : Joint { public Vector3 swingAxis = Vector3.up; }
    public class ConfigurableJoint : Joint { public Vector3 secondaryAxis = Vector3.up; }

    public class HingeJoint : Joint
    {
        public bool useMotor { get; set; }
        public JointMotor motor { get; set; }
        public bool useSpring { get; set; }
        public JointSpring spring { get; set; }
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
        public float angle { get; private set; }
        public float velocity { get; private set; }

        internal override void Step(float dt)
        {
            float target = angle;
            // The hinge jumps straight to its target: motor.force, spring and damper are ignored,
            // unlike Unity, where they limit how fast it turns.
            if (useMotor) target = angle + motor.targetVelocity * dt;
            else if (useSpring) target = spring.targetPosition;
            if (useLimits) target = Mathf.Clamp(target, limits.min, limits.max);
            float delta = target - angle;
            velocity = delta / dt;
            if (delta != 0)
            {
                angle = target;
                var t = transform;
                Vector3 p = t.TransformPoint(anchor);
                Quaternion q = Quaternion.AngleAxis(delta, t.TransformDirection(axis));
                t.rotation = q * t.rotation;
                t.position = p + q * (t.position - p);
            }
            base.Step(dt);
        }
    }
}
