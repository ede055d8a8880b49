/*
 * Each frame, casts a ray from gref1 toward gref2 against layermask and stores the hit distance in
 * tenths of a unit, or 400 when nothing is hit within 40 units or either reference is missing.
 */
using UnityEngine;

public class Angelanddemonussensor : MonoBehaviour
{
    public GameObject gref1;
    public GameObject gref2;
    public int distance = 0;
    public int layermask;
    void Start()
    {

    }

    void Update()
    {
        if(gref1 != null && gref2 != null){
            RaycastHit hitLine;
            Vector3 startpos = gref1.transform.position;
            Vector3 direction = (gref2.transform.position -gref1.transform.position).normalized;
            Debug.DrawLine(gref1.transform.position, gref2.transform.position, Color.red);
            if (Physics.Raycast(startpos, direction, out hitLine, 40f, layermask))
            {
                // For example, a hit at 3.27 units gives 32.
                distance = (int)(hitLine.distance*10);
            }else{
                distance = 400;
            }
        }
        else{
            distance = 400;
        }
    }
}
