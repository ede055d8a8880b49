/*
 * Gives a scene object a settable name, icon and visibility, private material copies at startup,
 * and a saved transform it can return to. Lifecycle calls (cold start, initialize, refresh, play,
 * stop, spawned, property queries) arrive through public methods that only forward to events, so
 * behaviour depends on whichever handlers are subscribed. Start pairs tobeinstanciedmaterials with
 * renderers by index and then deletes duplicate children named like the parent of ios. saveinitial
 * must run before restore for restore to bring back a meaningful pose.
 */
using UnityEngine;
using UnityEngine.UI;

public class msubsystem : MonoBehaviour
{
    public string internalname;
    public string diplayname;

    public Material[] tobeinstanciedmaterials;
    public Renderer[] renderers;

    public GameObject ios;

    public Sprite icon;

    /// <summary>
    /// Builds a new Standard-shader material and copies the given material's properties onto it, so
    /// edits to the result leave the source untouched.
    /// </summary>
    Material CreateMat(Material oldMat)
    {
        Material mat;
        mat = new Material(Shader.Find("Standard"));
        mat.CopyPropertiesFromMaterial(oldMat);
        return mat;
    }

    /// <summary>
    /// Filled by saveinitial and written back by restore; they remain zero vectors and a zero
    /// quaternion until saveinitial runs.
    /// </summary>
    public Vector3 ipos = new Vector3();   //initial position 
    public Quaternion irot = new Quaternion();  //initial rotation
    public Vector3 iscale = new Vector3();     //initial scale

    //VISIBILITY (to be used to hide/show the object)
    private bool _visibility=true;


    private float savealpha;
    /// <summary>
    /// Only the Renderer on this same object is toggled, not those on children; without one, the
    /// flag is still stored. The renderer is switched only when the new value differs from the
    /// stored one.
    /// </summary>
    public bool visibility
    {
        get => _visibility;
        set
        {
            Renderer rd = GetComponent<Renderer>();
            if (rd)
            {
                if (value)
                {
                    if (_visibility == false)
                    {
                        rd.enabled = true;
                    }
                }
                else
                {
                    if (_visibility == true)
                    {
                        rd.enabled = false;
                    }
                }

            }
            _visibility = value;
        }
    }


    /// <summary>
    /// With no subscriber this does nothing; the same holds for initialize, play, stop and
    /// coldstart.
    /// </summary>
    public void refresh()
    {
        if (_externrefresh != null) _externrefresh();
    }

    public void initialize()
    {
        if (_externinitialize != null) _externinitialize();
    }

    public void play()
    {
        if (_externplay != null) _externplay();
    }

    public void stop()
    {
        if (_externstop != null) _externstop();
    }


    /// <summary>
    /// Position and rotation are captured in world space but scale in local space, matching how
    /// restore writes them back.
    /// </summary>
    public void saveinitial()
    {
        ipos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        irot = new Quaternion(transform.rotation.x, transform.rotation.y, transform.rotation.z, transform.rotation.w);
        iscale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }

    public void restore()
    {
        transform.position = new Vector3(ipos.x, ipos.y, ipos.z);
        transform.rotation= new Quaternion(irot.x, irot.y, irot.z, irot.w);
        transform.localScale= new Vector3(iscale.x, iscale.y, iscale.z);
    }


    //system callbacks

    public delegate int externspawned(out string error);
    public event externspawned _externspawned;

    public delegate void externcoldstart();
    public event externcoldstart _externcoldstart;

    public delegate props.prop[] externgetprops();
    public event externgetprops _externgetprops;

    public delegate void externrefresh();
    public event externstop _externrefresh;

    public delegate void externinitialize();
    public event externstop _externinitialize;

    public delegate void externplay();
    public event externplay _externplay;

    public delegate void externstop();
    public event externstop _externstop;


    /// <summary>
    /// Instanced materials carry a " (Instance)" suffix on their names, so it is stripped before
    /// comparing. For example "Steel (Instance)" and "Steel" both reduce to "Steel" and match. A
    /// null on either side never matches.
    /// </summary>
    private bool issamemat(Material mat1,Material mat2)
        {
            if (mat1 == null || mat2 == null) return false;
            string s1 = mat1.name;
            string s2 = mat2.name;
            int n1 = s1.IndexOf(" (Instance)");
            if (n1 >= 0) s1 = s1.Substring(0, n1);
            int n2 = s2.IndexOf(" (Instance)");
            if (n2 >= 0) s2 = s2.Substring(0, n2);
            return s1 == s2;
        }

    public void coldstart()
    {
        if (_externcoldstart != null) _externcoldstart();
    }

    public props.prop[] getprops()
    {
        // Returns null when nothing is subscribed, so callers must handle a missing property list.
        if (_externgetprops != null) return _externgetprops(); else return null;
    }

    public int spawned(out string error)
    {
        // With no subscriber the result is 0 and error is set to an empty string, so the out
        // parameter is always assigned.
        if (_externspawned != null) return _externspawned(out error); else { error = "";  return 0; }
    }


    // Start is called before the first frame update
    void Start()
    {
        if (tobeinstanciedmaterials != null)
        {
            // renderers must have at least as many entries as tobeinstanciedmaterials, because
            // each index i is read from both arrays.
            for (int i = 0; i < tobeinstanciedmaterials.Length; i++)
            {
                if(renderers[i]!=null)
                renderers[i].material = new Material(tobeinstanciedmaterials[i]);
                else
                {
                    Renderer[] rds;
                    // Includes inactive children. Reading rds[j].material already gives that
                    // renderer its own instance, which is why names are compared with the instance
                    // suffix removed.
                    rds = GetComponentsInChildren<Renderer>(true);
                    for(int j = 0; j < rds.Length; j++)
                    {
                        if(issamemat(rds[j].material,tobeinstanciedmaterials[i]))
                        {
                            rds[j].material = new Material(tobeinstanciedmaterials[i]);
                        }
                    }
                }
            }
        }

        //for xx objects to remove name given by xyz creator
        if (ios!=null && ios.transform.parent != null)
        {
            // Removes every child whose name equals that of the parent of ios, but not the parent
            // object itself. Destroy is deferred to the end of the frame, so childCount and the
            // indices stay stable during the loop.
            for (int j = 0; j < gameObject.transform.childCount; j++)
            {
                if (gameObject.transform.GetChild(j).gameObject != ios.transform.parent.gameObject)
                {
                    if (gameObject.transform.GetChild(j).gameObject.name == ios.transform.parent.gameObject.name)
                    {
                        Destroy(gameObject.transform.GetChild(j).gameObject);
                    }
                }
            }
        }
    }

    void Update()
    {
    }
}
