/*
 * Casts up to three rays each frame and keeps the nearest hit as a scaled distance clamped to 40.
 * That distance becomes an intensity in valir through a lookup table with linear interpolation.
 * The colour of the nearest hit object becomes valcolr, valcolg and valcolb, dimmed with distance.
 * Each ray runs from one reference object toward its partner. The second and third rays are
 * optional. rotatesensors tilts the sensor cylinder from a radial slider.
 */
using UnityEngine;
using UnityEngine.UI;




public class processsensor : MonoBehaviour {

    /// <summary>
    /// Incremented once for each ray that hits.
    /// </summary>
    int col = 0;
    /// <summary>
    /// Breakpoints matched by index to valirs. Distances between two breakpoints are interpolated
    /// between their two values.
    /// </summary>
    private float[] dists = { 40.0001f, 40f, 39.8f, 39.9f, 20f, 18f, 14f, 13f,12f, 10.5f, 10f, 9f, 7.5f, 6.5f, 5f, 4f, 3.5f, 0f, -1f };
    private uint[] valirs = { 0, 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 15, 20, 30, 60, 70, 80, 100 };

    public uint valir = 0;
    public uint valcolr = 0;
    public uint valcolg = 0;
    public uint valcolb = 0;

    public GameObject gref1;
    public GameObject gref2;
    public GameObject gref12;
    public GameObject gref22;
    public GameObject gref13;
    public GameObject gref23;

    // Use this for initialization
    void Start () {

	}
    /// <summary>
    /// Nearest hit distance times ten, clamped to 40. A value of 40 means nothing was seen.
    /// </summary>
    public float distance;

    public KreliStudio.UIRadialSlider radialsliderrotatesensors;
    public GameObject sensorcylinder;

    // Update is called once per frame
    void Update () {

        GameObject hit = null;
        GameObject hit2 = null;
        GameObject hit3 = null;

        RaycastHit h;
        Vector3 startpos = gref1.transform.position;
        Vector3 dir = (gref2.transform.position - gref1.transform.position).normalized;

        Vector3 startpos2 = new Vector3(0, 0, 0);
        Vector3 dir2 = new Vector3(0, 0, 0);
        bool use2 = false;
        bool use3 = false;

        // An optional ray whose ends are unassigned keeps distance 40, so it can never become the
        // nearest.
        if(gref12 && gref22)
        {
            use2 = true;
            startpos2 = gref12.transform.position;
            dir2 = (gref22.transform.position - gref12.transform.position).normalized;
        }

        Vector3 startpos3 = new Vector3(0, 0, 0);
        Vector3 dir3 = new Vector3(0, 0, 0);
        if (gref13 && gref23)
        {
            use3 = true;
            startpos3 = gref13.transform.position;
            dir3 = (gref23.transform.position - gref13.transform.position).normalized;
        }


        // The mask 1+256+512 selects layers 0, 8 and 9. Rays reach up to 400 units.
        if (Physics.Raycast(startpos, dir, out h, 400, 1 + 256 + 512))
        {
            // A hit at 2.5 units gives 25. Any hit beyond 4 units clamps to 40 and then reads as
            // no hit.
            distance = h.distance * 10f;
            if (distance > 40) distance = 40;
            hit = h.collider.gameObject;
            col++;
        }
        else
        {
            distance = 40f;
        }

        float distance2;
        if (use2 && Physics.Raycast(startpos2, dir2, out h, 400, 1 + 256 + 512))
        {
            distance2 = h.distance * 10f;
            if (distance2 > 40) distance2 = 40;
            hit2 = h.collider.gameObject;
            col++;
        }
        else
        {
            distance2 = 40f;
        }

        float distance3;
        if (use3 && Physics.Raycast(startpos3, dir3, out h, 400, 1 + 256 + 512))
        {
            distance3 = h.distance * 10f;
            if (distance3 > 40) distance3 = 40;
            hit3 = h.collider.gameObject;
            col++;
        }
        else
        {
            distance3 = 40f;
        }

        GameObject realhit = hit;
        // The comparisons are strict, so on a tie the earlier ray's hit object is kept.
        if (distance2 < distance)
        {
            distance = distance2;
            realhit = hit2;
        }

        if (distance3 < distance)
        {
            distance = distance3;
            realhit = hit3;
        }

        if (distance == 40f) valir = 0;
        else
        {
            int bf = dists.Length;
            for (int x = 1; x < bf; x++)
            {
                // For distance 5.5, the first breakpoint at or below it is 5, at index 14. cur is
                // (6.5-5.5)/(6.5-5) = 0.667 and the range is 30-20 = 10, so valir = 20 + 6 = 26.
                // The last index also catches any distance the loop would otherwise miss.
                if((dists[x] <= distance) || (x == bf-1))
                {

                    float total = dists[x - 1] - dists[x];
                    float cur = dists[x - 1] - distance;
                    cur = cur / total;
                    float range = valirs[x] - valirs[x - 1];
                    range = range * cur;
                    valir = valirs[x - 1] + (uint)range;

                    break;
                }

            }


        }
        // Colour is reported only within 10. Beyond that it is black.
        if (realhit == null || distance>10)
        {
            valcolr = 0;valcolg=0;valcolb = 0;
        }
        else
        {
            Color32 col = new Color32(0, 0, 0, 255);
            // A forcecolcol component on the hit object overrides its material colour.
            forcecolcol fc = realhit.GetComponent<forcecolcol>();
            if (fc)
            {
                col = fc.col;
            }
            else
            {
                Renderer rendHit = realhit.GetComponent<Renderer>();
                col = rendHit.material.color;
            }
            if (distance < 2)
            {
                valcolr = col.r;
                valcolg = col.g;
                valcolb = col.b;
            }
            else
            {
                // Linear fade from full colour at 2 to zero at 10. At distance 6, v is 0.5, so a
                // red of 200 becomes 100.
                float v = 1.0f - (((distance - 2f) / 8f));
                valcolr = (uint)((float)col.r * v);
                valcolg = (uint)((float)col.g * v);
                valcolb = (uint)((float)col.b * v);
            }
        }


    }



    public void rotatesensors()
    {
        Quaternion q = sensorcylinder.transform.localRotation;
        // A slider value of 0 gives an x angle of 348, 50 gives 258, and 100 gives 168. The y and
        // z angles are kept.
        Quaternion qq = Quaternion.Euler(348 - radialsliderrotatesensors.Value * (12+168) / 100f,
            q.eulerAngles.y, q.eulerAngles.z);
        sensorcylinder.transform.localRotation = qq;

    }




}
