using UnityEngine;

// Leitet die Datein an die mechanischen Motoren weiter.
public class Driving : MonoBehaviour
{
    public HingeJoint hjr;
    public HingeJoint hjl;

    void Start(){

    }

    void Update(){

    }

    // holt die Gechwindigkeit der Motoren. 
    public void getvelocity(ref float r, ref float l)
    {

        // Undoes the scaling and sign in Drive, so Drive(50, 30) reads back as r = 50 and l = 30.
        if(hjr) r = - hjr.motor.targetVelocity/2;
        if(hjl) l = + hjl.motor.targetVelocity/2;
    }
    // schreibt Geschwindigkeit an Motoren 
    public void Drive(int rvel, int lvel)
    {
        if(hjr){
                JointMotor motor = hjr.motor;
                // The right motor is mirrored, so its sign is flipped. Both motors run at twice
                // the given value.
                motor.targetVelocity = -rvel*2;
                hjr.motor = motor;
            }
        if(hjl){
            JointMotor motor = hjl.motor;
                motor.targetVelocity = lvel*2;
                hjl.motor = motor;
            }
    }


}
