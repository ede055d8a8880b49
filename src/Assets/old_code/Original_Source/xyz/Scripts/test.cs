using UnityEngine;
using UnityEngine.UI;


public class test : MonoBehaviour
{
    public Slider s1;
    public Slider s2;
    public HingeJoint j1;
    public HingeJoint j2;
    // Start is called before the first frame update
    void Start()
    {
        // Physics must step automatically for the hinge motors below to move.
        Physics.autoSimulation = true;
    }

    // Update is called once per frame
    void Update()
    {
        // JointMotor is a struct. It must be copied, changed and assigned back, or the joint keeps
        // its old velocity.
        JointMotor motor1 = j1.motor;
        motor1.targetVelocity = s1.value;
        j1.motor = motor1;

        JointMotor motor2 = j2.motor;
        motor2.targetVelocity = s2.value;
        j2.motor = motor2;
    }
}
