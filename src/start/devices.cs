using System.Collections.Generic;
using RLD;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Scene 4, the device editor (talsarodeviceeditor), and the parts of a device (talsaromain.msubprefabs and the
// editor's library): each carries msubsystem (its key: internalname), misubdevice, its script, landsdef, a mesh with
// a convex MeshCollider and the physics components that its script looks up, and its ios panel.
public static partial class scenebuilders
{
    static GameObject[] parts;

    // The parts, built once and kept out of the scenes (Host.Prefab); scene 3 uses them too
    static GameObject[] partprefabs()
    {
        if (parts != null)
            return parts;
        List<GameObject> all = new List<GameObject>();
        GameObject w;

        subbasicbody body = part<subbasicbody>("basicbody", PrimitiveType.Cube, true, all, out w);
        body.gameObject.AddComponent<midevice>();
        build.ui<Image>(w, "manual").gameObject.AddComponent<EventTrigger>();
        build.ui<Image>(w, "auto").gameObject.AddComponent<EventTrigger>();
        GameObject mc = build.ui(body.gameObject, "miniconsole");
        build.ui<TMP_InputField>(build.ui(mc, "panel"), "console");

        subbasicwheel wheel = part<subbasicwheel>("basicwheel", PrimitiveType.Cylinder, true, all, out w);
        wheel.gameObject.AddComponent<HingeJoint>().axis = Vector3.up;   // the cylinder's axis
        wheel.scm = build.ui<Scrollbar>(w, "power");
        wheel.tm = build.text(w, "powertext", "");

        subbasicrotation rot = part<subbasicrotation>("basicrotation", PrimitiveType.Cube, true, all, out w);
        rot.gameObject.AddComponent<HingeJoint>();
        rot.sl = build.slider(w, "angle", -180, 180, 0);
        rot.txt = build.text(w, "angletext", "");

        subledrgb rgb = part<subledrgb>("ledrgb", PrimitiveType.Sphere, false, all, out w);
        rgb.led = rgb.GetComponent<Renderer>();
        rgb.vl = rgb.gameObject.AddComponent<VLB.VolumetricLightBeam>();
        build.rgb(w, "", 1, out rgb.SLR, out rgb.SLG, out rgb.SLB);

        subledonecolor one = part<subledonecolor>("ledonecolor", PrimitiveType.Sphere, false, all, out w);
        one.led = one.GetComponent<Renderer>();
        one.vl = one.gameObject.AddComponent<VLB.VolumetricLightBeam>();
        one.TG = build.toggle(w, "on", false);

        subsensordistance dist = part<subsensordistance>("sensordistance", PrimitiveType.Cube, true, all, out w);
        dist.SL = build.slider(w, "distance", 0, 1, 1);
        dist.TXT = build.text(w, "distancetext", "");

        subsensorline line = part<subsensorline>("sensorline", PrimitiveType.Cube, true, all, out w);
        line.TG = build.toggle(w, "line", false);

        subsensorcolor col = part<subsensorcolor>("sensorcolor", PrimitiveType.Cube, true, all, out w);
        build.rgb(w, "", 1, out col.SLR, out col.SLG, out col.SLB);
        col.TXTR = build.text(w, "rtext", "");
        col.TXTG = build.text(w, "gtext", "");
        col.TXTB = build.text(w, "btext", "");

        subsensorproximity prox = part<subsensorproximity>("sensorproximity", PrimitiveType.Sphere, true, all, out w);
        prox.TG = build.toggle(w, "near", false);

        foreach (MonoBehaviour s in new MonoBehaviour[] { dist, line, col, prox })
        {
            s.GetComponent<Collider>().isTrigger = true;
            s.GetComponent<Rigidbody>().isKinematic = true;   // carried by the part they are on
        }

        subbasicsphere sph = part<subbasicsphere>("basicsphere", PrimitiveType.Sphere, true, all, out w);
        sph.gameObject.AddComponent<FixedJoint>();

        part<subgeometrycustom>("geometrycustom", PrimitiveType.Cube, false, all, out w);
        part<scratchinterface>("scratchinterface", PrimitiveType.Cube, false, all, out w);

        foreach (GameObject g in all)
            Host.Prefab(g);
        parts = all.ToArray();
        return parts;
    }

    // A part: the primitive's mesh with a convex MeshCollider, msubsystem, misubdevice, landsdef, the script (its mbs
    // set), and (but for the sphere, a geometry and an interface) the ios panel: ui/ios/whenrun (shown while running,
    // with the part's name; the body's starts with the manual and auto images) and ui/ios/anytime
    static T part<T>(string internalname, PrimitiveType shape, bool rigidbody, List<GameObject> all, out GameObject whenrun) where T : MonoBehaviour
    {
        GameObject p = GameObject.CreatePrimitive(shape);
        Mesh mesh = p.GetComponent<MeshFilter>().sharedMesh;
        Object.DestroyImmediate(p);
        GameObject g = new GameObject(internalname);
        g.AddComponent<MeshFilter>().sharedMesh = mesh;
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        g.AddComponent<MeshCollider>().convex = true;
        msubsystem ms = g.AddComponent<msubsystem>();
        ms.internalname = internalname;
        ms.diplayname = internalname;
        g.AddComponent<misubdevice>().subdevicename = "";
        g.AddComponent<landsdef>();
        if (rigidbody)
            g.AddComponent<Rigidbody>();
        T t = g.AddComponent<T>();
        typeof(T).GetField("mbs").SetValue(t, ms);
        whenrun = null;
        all.Add(g);
        if (typeof(T) == typeof(subbasicsphere) || typeof(T) == typeof(subgeometrycustom) || typeof(T) == typeof(scratchinterface))
            return t;
        GameObject io = build.ui(build.ui(g, "ui"), "ios");
        whenrun = build.ui(io, "whenrun");
        build.ui(io, "anytime");
        if (typeof(T) != typeof(subbasicbody))
            build.text(whenrun, "(itemname)", "");
        ms.ios = io;
        return t;
    }

    // Device editor
    static void scene4()
    {
        talsarodeviceeditor ed = canvasscene<talsarodeviceeditor>(out GameObject c, out language l, out xyz x);
        ed.xyz = x;
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1, -10);   // looking at the body, as in scene 3
        cam.AddComponent<Camera>();
        new GameObject("RTObjectSelection").AddComponent<RTObjectSelection>();
        new GameObject("RTObjectSelectionGizmos").AddComponent<RTObjectSelectionGizmos>();
        new GameObject("RTFocusCamera").AddComponent<RTFocusCamera>();
        RTPrefabLibDb db = new GameObject("RTPrefabLibDb").AddComponent<RTPrefabLibDb>();
        floor(new Vector3(0, -0.5f, 0));   // under the body, that the editor puts at the origin
        ed.DeviceTree = build.ui<TreeDiagramAndTreeList.TreeDiagram>(c, "DeviceTree");

        // Messages: loadok, saveok, loaderr, saveerr, loading, saving, cloneok, deleting, deleteok, deleteerr
        ed.msgs = messages(c, "Chargement du système", "Enregistrement du système");

        // The toolboxes: simulation, file, the selected part's actions
        ed.toolbox = build.ui(c, "toolbox");
        ed.playing = build.panel(ed.toolbox, "playing", null);
        ed.stopped = build.panel(ed.toolbox, "stopped", null, true);
        build.button(ed.stopped, "play", ed.play, "Jouer");
        build.button(ed.playing, "stop", ed.stop, "Arrêter");
        build.button(ed.toolbox, "save", ed.save, "Enregistrer");
        build.button(ed.toolbox, "load", ed.load, "Charger");
        build.button(ed.toolbox, "clear", ed.clear, "Effacer");
        build.button(ed.toolbox, "fittoview", ed.fittoview, "Cadrer");
        build.button(ed.toolbox, "quit", ed.quit, "Quitter");
        ed.toolbox2 = build.ui(c, "toolbox2");
        build.button(ed.toolbox2, "normalize", ed.normalize, "Normaliser");
        build.button(ed.toolbox2, "duplicate", ed.duplicate, "Dupliquer");
        build.button(ed.toolbox2, "mergewithsubobjects", ed.mergewithsubobjects, "Fusionner");
        build.button(ed.toolbox2, "deleteitem", ed.deleteitem, "Supprimer");

        // The save and load dialogs
        ed.filesavedlg = systemdialog(c, "save", "filename2", "sdd", ed.savefilenamechange, ed.sddvaluechange, ed.saveok, ed.savecancel,
            out ed.filename2, out ed.sdd, out ed.filesaveok);
        ed.fileloaddlg = systemdialog(c, "load", "filename", "ldd", ed.loadfilenamechange, ed.lddvaluechange, ed.loadok, ed.loadcancel,
            out ed.filename, out ed.ldd, out ed.fileloadok);
        ed.deletebutton = build.button(ed.fileloaddlg, "deletefile", ed.deletefile, "Supprimer").gameObject;
        ed.colorpicker = build.ui(c, "colorpicker");

        // The inspector: a group per component, an editor per property kind (props.prop.prefabindex)
        ed.inspect = build.ui(c, "inspect");
        props p = ed.inspect.AddComponent<props>();
        p.MDE = ed;
        ed.inspector = p;
        p.content = build.ui(build.ui(build.ui(ed.inspect, "scroll"), "viewport"), "content");
        GameObject grp = build.ui(null, "group");
        inspectorgroup ig = grp.AddComponent<inspectorgroup>();
        ig.openclose = build.button(grp, "openclose", null);
        ig.title = build.text(grp, "title", "");
        p.groupprefab = Host.Prefab(grp);
        p.editprefabs = new GameObject[9];
        int[] fields = { 3, 1, 0, 1, 1, 0, 0, 0, 0 };
        string[] buttons = { null, null, null, null, null, "onbutton", "getcolor", "onbutton2", "onbutton3" };
        for (int i = 0; i < 9; i++)
            p.editprefabs[i] = Host.Prefab(editor(i, fields[i], buttons[i]));

        // The library: a button spawning each part (libraryui)
        ed.library = build.ui(c, "library");
        ed.library.AddComponent<libraryui>();
        RTPrefabLib lib = db.CreateLib("devices");
        foreach (GameObject g in partprefabs())
            lib.CreatePrefab(g);

        build.fill(x);
        build.fill(p);
        build.fill(ed);
    }

    // A save or load dialog (file<mode>dlg, hidden): the system's name, the existing systems, <mode>ok and <mode>cancel
    static GameObject systemdialog(GameObject c, string mode, string field, string list, UnityAction onname, UnityAction onlist,
        UnityAction onok, UnityAction oncancel, out InputField name, out TMP_Dropdown files, out GameObject ok)
    {
        GameObject d = build.panel(c, "file" + mode + "dlg", null);
        name = build.input(d, field, "Nom du système");
        name.onValueChanged.AddListener(v => onname());
        files = build.ui<TMP_Dropdown>(d, list);
        files.onValueChanged.AddListener(v => onlist());
        ok = build.button(d, mode + "ok", onok, "OK").gameObject;
        build.button(d, mode + "cancel", oncancel, "Annuler");
        return d;
    }

    // One property's editor: its title, then input fields (x, y, z, or one), a toggle (bools), or a button
    // calling uiprop's handler (geometry, colour with its image, vignette with its picture, interface)
    static GameObject editor(int index, int fields, string handler)
    {
        GameObject e = build.ui(null, "prop" + index);
        uiprop u = e.AddComponent<uiprop>();
        u.title = build.text(e, "title", "");
        u.IFs = new InputField[fields];
        for (int i = 0; i < fields; i++)
        {
            u.IFs[i] = build.input(e, fields == 3 ? "xyz"[i].ToString() : "value");
            u.IFs[i].gameObject.AddComponent<subprop>().id = i;
        }
        u.TGs = index == 2 ? new[] { build.toggle(e, "value", false) } : new Toggle[0];
        if (index == 2)
            u.TGs[0].gameObject.AddComponent<subprop>();
        u.IMs = new Image[0];
        if (handler != null)
        {
            Button b = build.ui<Button>(e, handler);
            b.onClick.AddListener(call(b.gameObject, u, handler).call);
            if (index == 6)
            {
                u.IMs = new[] { build.ui<Image>(e, "color") };
                u.IMs[0].gameObject.AddComponent<subprop>();
            }
            if (index == 7)
                build.ui<RawImage>(e, "vignette");
        }
        return e;
    }
}
