/*
 * Defines a top-level physical body. On Start it subscribes spawn, cold-start, property and play
 * callbacks on its msubsystem, and passes landsdef the component types to save. It also supplies
 * editor rows for name, category, transform, mass, visibility and a vignette. Spawning is refused
 * when the object has a parent; otherwise cold start copies the rendered mesh into the collider.
 * The static loadvignette opens a PNG load dialog. Its callback decodes the chosen file into the
 * shared vignette texture and into the first RawImage under the parent of uiprop.activeo.
 */
using UnityEngine;
using SimpleFileBrowser;


public class subbasicbody : MonoBehaviour 
{
    public string vignettename;
    /// <summary>
    /// Static, so the last loaded vignette is shared by all bodies rather than kept per instance.
    /// </summary>
    public static Texture2D vignette;
    public msubsystem mbs=null;

    public static void loadvignette()
    {
        string[] allowedFilterExtension = new string[] { ".png" };
        // The browser is reset and its mode is set on both FileBrowserHelpers and FileBrowser
        // before filters and language are applied. doloadvignette is passed as the callback that
        // receives the chosen path.
        FileBrowser.reset();
        FileBrowserHelpers.Mode = FileBrowser.BrowserMode.Load;
        FileBrowser.Mode = FileBrowser.BrowserMode.Load;
        FileBrowser.SetFilters(false, allowedFilterExtension);
        FileBrowser.lang = language.newlang;
        FileBrowser.ShowLoadDialog(doloadvignette, null, false, null, language.gettranslation("Chargement d'une vignette"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
    }

    public static void doloadvignette(string path,bool exist,bool delete,bool ro,int id)
    {
        string error = "";
        try
        {
            byte[] imageraw = System.IO.File.ReadAllBytes(path);
            // The 100x100 size is only a starting size; LoadImage resizes the texture to match the
            // decoded image.
            vignette = new Texture2D(100, 100);
            vignette.LoadImage(imageraw);
            if (uiprop.activeo!=null && uiprop.activeo.transform.parent!=null)
            {
                GameObject gb = uiprop.activeo.transform.parent.gameObject;
                if(gb)
                {
                    UnityEngine.UI.RawImage rwi = gb.GetComponentInChildren<UnityEngine.UI.RawImage>();
                    if (rwi)
                    {
                        rwi.texture = new Texture2D(100, 100);
                        ((Texture2D)rwi.texture).LoadImage(imageraw);
                        // The UI copy is checked against 100x100. For any other size the method
                        // returns early with error set, while the static vignette keeps the
                        // decoded image.
                        if(rwi.texture.height!=100 || rwi.texture.width!=100)
                        {
                            error = language.gettranslation("Impossible de charger la vignette");
                            return;
                        }
                    }
                }
            }
            
        } 
        catch(System.Exception ex)
        {
            // Read or decode failures are logged with the exception text; nothing is returned to
            // the caller.
            error = language.gettranslation("Impossible de charger la vignette");
            error = error + " : " + ex.ToString();
            Debug.LogError(error);
        }
    }

    /// <summary>
    /// The two localScale rows differ by special: 1 edits the scale and 3 edits the size in metres.
    /// </summary>
    props.prop[] props = new props.prop[]
    {
		new props.prop{ type=typeof(midevice), propertyname="devicename",  name_fr = "Nom", name_en = "Name", prefabindex=4, linkedpropindex=-1},
		new props.prop{ type=typeof(midevice), propertyname="catname",  name_fr = "Catégorie", name_en = "Category", prefabindex=4, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform) , propertyname="localPosition",  name_fr = "Position (m)", name_en = "Position (m)", prefabindex=0, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform), propertyname="localRotation",  name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex=0, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform), propertyname="localScale",  name_fr = "Echelle", name_en = "Scale", prefabindex=0, special=1, linkedpropindex=3},
		new props.prop{ type=typeof(Transform), propertyname="localScale",  name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex=0, special=3, linkedpropindex=2},
		new props.prop{ type=typeof(Rigidbody), propertyname="mass",  name_fr = "Masse (Kg)", name_en = "Mass (Kg)", prefabindex=1, special=0, linkedpropindex=-1},
		new props.prop{ type=typeof(msubsystem), propertyname="visibility",  name_fr = "Visible", name_en = "Visible", prefabindex=2, special=0, linkedpropindex=0},
		new props.prop{ type=typeof(subbasicbody), propertyname="vignettename",  name_fr = "Charger la vignette", name_en = "Load vignette", prefabindex=7, special=0, linkedpropindex=0},
    };

    /// <summary>
    /// Assigned to landsdef.componentstobesaved in Start when a landsdef component is present.
    /// </summary>
    private static System.Type[] componentstobesaved = new System.Type[]
    {
        typeof(midevice), 
        typeof(misubdevice),
        typeof(msubsystem),
        typeof(Transform), 
        typeof(Rigidbody),
        typeof(MeshFilter),
        typeof(MeshCollider),
    };

    private props.prop[] getprops()
    {
        return props;
    }

    void coldstart()
    {
        // The collider receives mf.mesh, the per-instance mesh, so collisions use the mesh the
        // filter renders. If either component is missing, nothing happens.
        MeshFilter mf = GetComponent<MeshFilter>();
        MeshCollider mc = GetComponent<MeshCollider>();
        if(mf && mc)
        {
            mc.sharedMesh = mf.mesh;
        }
    }

    int spawned(out string error)
    {
        // This is the reverse of the child parts' check: a body must be top-level, so a parented
        // body returns -1.
        if (transform.parent != null)
        {
            error = language.gettranslation("Un corps ne doit pas avoir d'objet parent");
            return -1;
        }
        coldstart();
        error="";
        return 0;
    }

    void play()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb)
        {
            // Zeroing both velocities on play starts the body at rest, whatever motion it had
            // before.
            rb.velocity = new Vector3(0f, 0f,0f);
            rb.angularVelocity = new Vector3(0f, 0f, 0f);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        landsdef lscript=GetComponent<landsdef>();
        if(lscript) lscript.componentstobesaved=componentstobesaved;
        for(int i=0;i<props.Length;i++) props[i].go = this.gameObject;
        if (mbs)
        {
            mbs._externspawned += spawned;
            mbs._externcoldstart += coldstart;
            mbs._externgetprops += getprops;
            mbs._externplay += play;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
