/*
 * Sets collision to 1 when an object with one specific name starts touching this collider, and
 * back to 0 when that object's contact ends.
 */
using UnityEngine;
using UnityEngine.UI;


public class collisiondetection : MonoBehaviour {

    public int collision = 0;

    private void OnCollisionEnter(Collision col)
    {

        if (col.gameObject.name == "(vup#1)mBot.a")
        {
            collision = 1;
        }

    }

    private void OnCollisionExit(Collision col)
    {

        if (col.gameObject.name == "(vup#1)mBot.a")
        {
            collision = 0 ;
        }
    }


    // Use this for initialization
    void Start () {


    }

    // Update is called once per frame
    void Update () {


    }


}
