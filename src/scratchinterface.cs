/*
 * Attaches a component to an msubsystem by subscribing its spawn, cold-start and property-list
 * callbacks in Start, and publishes one editor property row bound to scratchblockname. Spawning
 * succeeds only when the object has a parent. The static edit() only raises a flag that the next
 * Update clears.
 */
using UnityEngine;
using SimpleFileBrowser;
using RLD;
using PythonSharp;
using PythonSharp.Exceptions;
using PythonSharp.Language;

public class scratchinterface : MonoBehaviour
{
    public msubsystem mbs=null;
    public string scratchblockname;
    public GameObject ieditor;
    /// <summary>
    /// Static, so one call to edit() is shared by every instance, and the first Update to run
    /// clears it.
    /// </summary>
    private static bool pleaseopenedit=false;
    private string thebloc="regular#2#e000000#My Scratch block%#f06080#f0bfff";
    private string thecode;


    props.prop[] props = new props.prop[]
    {
		new props.prop{ type=typeof(scratchinterface), propertyname="scratchblockname",  name_fr = "Editer l'interface", name_en = "Edit interface", prefabindex=8, special=0, linkedpropindex=0},
    };

    private static System.Type[] componentstobesaved = new System.Type[]
    {
        typeof(misubdevice),
    };

    private props.prop[] getprops()
    {
        return props;
    }

    public static void edit()
    {
        pleaseopenedit=true;
    }

    void coldstart()
    {
    }

    int spawned(out string error)
    {
        // Returns -1 with a translated message when the object has no parent; otherwise the caller
        // gets 0 and an empty error.
        if (transform.parent == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent"); 
            return -1;
        }
        coldstart();
        error="";
        return 0;
    }
    // Start is called before the first frame update
    void Start()
    {
        landsdef lscript=GetComponent<landsdef>();
        if(lscript) lscript.componentstobesaved=componentstobesaved;
        // Each row's go is set to this GameObject before getprops hands the rows out.
        for(int i=0;i<props.Length;i++) props[i].go = this.gameObject;
        if (mbs)
        {
            mbs._externspawned += spawned;
            mbs._externcoldstart += coldstart;
            mbs._externgetprops += getprops;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(pleaseopenedit)
        {
            pleaseopenedit=false;
        }
    }
}
