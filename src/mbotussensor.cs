/*
 * Each frame, measures in tenths of a unit how far a ray from gref1 toward gref2 travels before it
 * hits a collider.
 */
using UnityEngine;
public class mbotussensor : MonoBehaviour
{
    public int distance;
    public GameObject gref1;
    public GameObject gref2;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (gref1 != null && gref2 != null)
        {
            Vector3 dorg = gref1.transform.position;
            Vector3 dir = (gref2.transform.position - gref1.transform.position).normalized;
            Debug.DrawLine(gref1.transform.position, gref2.transform.position, Color.red);

            RaycastHit hit;
            // Mask 1 tests only layer 0, out to 40 units; a hit at 2.37 gives 23, and a miss gives
            // 400, the range times ten.
            if (Physics.Raycast(dorg, dir, out hit, 40f, 1))
            {
                distance = (int)(hit.distance * 10f);
            }
            else
            {
                distance = 400;
            }
        }
        else
        {
            distance = 400;
        }
    }
}
