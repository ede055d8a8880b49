using UnityEngine;

//Effekte der Projectille
public class aanddprojectile : MonoBehaviour
{

    void Start()
    {
        // startzeit wird festgehalten.
        starttime = System.Environment.TickCount;
    }
    // Update is called once per frame
    void Update()
    {
        // wenn projectil nciht mehr an Kanone dran ist (Rigidbody.isKinematic = false) wird die maxzeit runtergezählt, bis es kaput geht. 
        Rigidbody rb = GetComponent<Rigidbody>();
        // While kinematic, the start time keeps resetting, so the 10000 ms lifetime counts from
        // release.
        if(rb.isKinematic) starttime = System.Environment.TickCount;
        else if(System.Environment.TickCount - starttime > maxtime){
            Destroy(this.gameObject);
        }

    }
    private int maxtime = 10000;
    private int starttime;
}
