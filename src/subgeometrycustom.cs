/*
 * Provides a child geometry whose mesh can be replaced by an imported glTF binary. loadgeometry
 * opens a .glb load dialog. doloadgeometry imports the chosen file with UniGLTF, merges the
 * imported hierarchy into the mesh of the currently selected object, then destroys the imported
 * root. On Start the component subscribes spawn, cold-start and property callbacks on its
 * msubsystem, and it needs a parent to spawn. mergewithchild runs the same merge, using its single
 * child as the source.
 */
using UnityEngine;
using SimpleFileBrowser;

public class subgeometrycustom : MonoBehaviour 
{
    public msubsystem mbs=null;
    public string geometryname;

    props.prop[] props = new props.prop[]
    {
		new props.prop{ type=typeof(Transform) , propertyname="localPosition",  name_fr = "Position (m)", name_en = "Position (m)", prefabindex=0, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform), propertyname="localRotation",  name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex=0, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform), propertyname="localScale",  name_fr = "Echelle", name_en = "Scale", prefabindex=0, special=1, linkedpropindex=3},
		new props.prop{ type=typeof(Transform), propertyname="localScale",  name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex=0, special=3, linkedpropindex=2},
		new props.prop{ type=typeof(msubsystem), propertyname="visibility",  name_fr = "Visible", name_en = "Visible", prefabindex=2, special=0, linkedpropindex=0},
		new props.prop{ type=typeof(subgeometrycustom), propertyname="geometryname",  name_fr = "Charger la géométrie", name_en = "Load geometry", prefabindex=5, special=0, linkedpropindex=0},
    };

    /// <summary>
    /// Unlike the body's list, this one includes MeshRenderer and leaves out MeshCollider.
    /// </summary>
    private static System.Type[] componentstobesaved = new System.Type[]
    {
        typeof(misubdevice),
        typeof(Transform), 
        typeof(Rigidbody),
        typeof(MeshFilter),
        typeof(MeshRenderer),
    };

    private props.prop[] getprops()
    {
        return props;
    }

    public static void loadgeometry()
    {
        string[] allowedFilterExtension = new string[] { ".glb" };
        FileBrowser.reset();
        FileBrowserHelpers.Mode = FileBrowser.BrowserMode.Load;
        FileBrowser.Mode = FileBrowser.BrowserMode.Load;
        FileBrowser.SetFilters(false, allowedFilterExtension);
        FileBrowser.lang = language.newlang;
        FileBrowser.ShowLoadDialog(doloadgeometry, null, false, null, language.gettranslation("Chargement d'une géométrie"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
    }

    public static void doloadgeometry(string path,bool exist,bool delete,bool ro,int id)
    {
        // root stays null if the import throws; the method then logs the error and returns before
        // any merge.
        GameObject root=null;
        string error="";
        try
        {
            UniGLTF.ImporterContext context = UniGLTF.gltfImporter.Load(path);
            context.ShowMeshes();
            root=context.Root;
        } 
        catch(System.Exception ex)
        {
            error = language.gettranslation("Impossible de charger la géométrie");
            error = error + " : " + ex.ToString();
            Debug.LogError(error);
            return;
        }

        // The first selected object is the merge target, and postprocesimported rejects any
        // selection count other than one. The imported root is destroyed on both outcomes.
        if(postprocesimported(RLD.MonoSingleton<RLD.RTObjectSelection>.Get.SelectedObjects[0],root)!=0)
        {
            GameObject.Destroy(root);
            error = language.gettranslation("Impossible de traiter la géométrie");
            Debug.LogError(error);
        }
        else GameObject.Destroy(root);
    }

    static int postprocesimported(GameObject selected,GameObject o)
    {
        if (!(RLD.MonoSingleton<RLD.RTObjectSelection>.Get.SelectedObjects.Count == 1))
        {
            return -1;
        }
        GameObject root=selected;
        o.transform.localPosition = new Vector3(0f, 0f, 0f);

        MeshRenderer mr=root.GetComponent<MeshRenderer>(); 
        // The target's materials are replaced by a single-slot array before the merge.
        mr.materials = new Material[1];
        MeshFilter mf=root.GetComponent<MeshFilter>(); 

        // 32-bit indices lift the 65535-vertex limit of 16-bit index buffers, so large imports can
        // merge into one mesh.
        mf.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;

        meshutils.merge(o, mr, mf);
        return 0;
    }

    public void mergewithchild(GameObject selected)
    {
        // Runs only with exactly one child, which becomes the merge source; the return code is
        // ignored.
        if(gameObject.transform.childCount==1)
        {
            postprocesimported(selected,gameObject.transform.GetChild(0).gameObject);
        }
    }

    void coldstart()
    {
    }

    int spawned(out string error)
    {
        // A geometry must sit under a parent; an unparented spawn returns -1 with a translated
        // message.
        if (transform.parent == null)
        {
            error = language.gettranslation("Une géométrie doit avoir un objet parent"); 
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
    }
}
