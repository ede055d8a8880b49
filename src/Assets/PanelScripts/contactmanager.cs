/*
 * Records the objects carrying an msystem component that touch this object's trigger. entered
 * keeps every such object that ever entered. incontact drops each object when it leaves. Both
 * lists are replaced with empty ones when the object's msystem raises its warmup event.
 */
using UnityEngine;
using System.Collections.Generic;

public class contactmanager : MonoBehaviour {

    public List<GameObject> entered = new List<GameObject>();
    public List<GameObject> incontact = new List<GameObject>();
    public Collider collider;
    


    // Use this for initialization
    void Start () {
        msystem m = this.gameObject.GetComponent<msystem>();
        if (m)
            m.externwarmupeevent += new msystem.is_externwarmup(this.warmup);
    }

    /// <summary>
    /// Linear scan by reference equality. Returns false for an empty list.
    /// </summary>
    public bool isinlist(List<GameObject>l, GameObject o)
    {
        
        for (int x = 0; x < l.Count; x++)
        {
            if (l[x] == o)
            {
                return true;
            }

        }

        return false;
    }

    // Update is called once per frame
    void Update () {

    }

    void warmup()
    {
        entered = new List<GameObject>();
        incontact = new List<GameObject>();
    }


    /// <summary>
    /// Objects without msystem are ignored. The loop leaves x equal to Count only when no match was
    /// found, so no duplicates are added.
    /// </summary>
    void addtolist(ref List<GameObject> l, GameObject o )
    {
        if (o.GetComponent<msystem>() == null) return;
        int x;
        for ( x= 0; x < l.Count; x++)
        {
            if (l[x] == o)
            {
                break;
            }
           
        }

        if(x == l.Count)
            l.Add(o);

    }

    /// <summary>
    /// Removes only the first match. Objects without msystem are ignored, the same as when adding.
    /// </summary>
    void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null) return;

        for (int x = 0; x < l.Count; x++)
        {
            if (l[x] == o)
            {
                l.RemoveAt(x);
                return;
            }

        }
    }

   
    void OnTriggerEnter(Collider other)
    {
        addtolist(ref entered, other.gameObject);
        addtolist(ref incontact, other.gameObject);
    }


    /// <summary>
    /// Only incontact shrinks. entered keeps the object until the next warmup.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        removefromlist(ref incontact, other.gameObject);
    }


}
