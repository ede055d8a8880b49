/*
 * Each frame, while all three references are set, copies the z component of the first reference's
 * local rotation quaternion into this object's x component, and its w into this object's w,
 * leaving y and z unchanged.
 */
using UnityEngine;
using UnityEngine.UI;


public class processrot : MonoBehaviour {


    public GameObject wref1;
    public GameObject wref2;
    public GameObject wref3;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        if (wref1 && wref2 && wref3)
        {
            float a = wref1.transform.localRotation.z;
            Quaternion q = this.gameObject.transform.localRotation;
            q.x = a;
            q.w = wref1.transform.localRotation.w;

            this.gameObject.transform.localRotation = q;
        }
	}

}
