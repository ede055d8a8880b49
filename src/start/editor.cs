using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RLD;

// Scene 3: the scene editor (talsaromainmenu.mode 0) and player (mode 1), and the prefab library of the props
public static partial class scenebuilders
{
    // Written by the programming and robots parts of the start (programming.cs, robots.cs)
    static partial void programmingui(talsaromain t, GameObject canvas);
    static partial void robotprefabs(List<GameObject> prefabs);

    static void scene3()
    {
        GameObject c = build.canvas("Canvas");
        c.AddComponent<language>();
        xyz x = c.AddComponent<xyz>();
        talsaromain t = c.AddComponent<talsaromain>();
        t.xyz = x;
        t.MIS = c.AddComponent<misystems>();
        t.MIS.xyz = x;
        t.MIS.MM = t;

        // The 3D view: main camera, the RLD singletons
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1, -10);
        t.maincamera = cam.AddComponent<Camera>();
        t.maincamerao = cam;
        t.progcamera = new GameObject("progcamera").AddComponent<Camera>();
        t.progcamera.gameObject.SetActive(false);
        new GameObject("RTObjectSelection").AddComponent<RTObjectSelection>();
        new GameObject("RTObjectSelectionGizmos").AddComponent<RTObjectSelectionGizmos>();
        new GameObject("RTFocusCamera").AddComponent<RTFocusCamera>();
        RTPrefabLibDb db = new GameObject("RTPrefabLibDb").AddComponent<RTPrefabLibDb>();
        floor(new Vector3(0, 0, 0));

        // The edition toolbox: simulation, the toolbox (gizmos, object and scene actions: out of use while a message or an
        // editor is open), library
        t.edittoolbox = build.panel(c, "edittoolbox", null);
        t.Run = imagebutton(t.edittoolbox, "runsim", t.runsim);
        t.Stop = imagebutton(t.edittoolbox, "stopsim", t.stopsim);
        build.button(t.edittoolbox, "resetsim", t.resetsim, "Reset");
        t.Stop0 = editorsprite("Stop0"); t.Run0 = editorsprite("Run0"); t.Stop1 = editorsprite("Stop1"); t.Run1 = editorsprite("Run1");
        t.ug = editorsprite("ug"); t.sg = editorsprite("sg"); t.rg = editorsprite("rg"); t.tg = editorsprite("tg");
        t.toolbox = build.ui(t.edittoolbox, "toolbox");
        t.ogselect = build.ui(t.toolbox, "ogselect");
        t.gselect = imagebutton(t.ogselect, "gizmoselect", t.gizmoselect);
        build.button(t.toolbox, "cloneobject", t.cloneobject, "Dupliquer");
        build.button(t.toolbox, "deleteobject", t.deleteobject, "Supprimer");
        build.button(t.toolbox, "snapobject", t.snapobject, "Aimanter");
        build.button(t.toolbox, "fittoview", t.fittoview, "Cadrer");
        build.button(t.toolbox, "newscene", t.newscene, "Nouvelle scène");
        t.undobutton = build.button(t.toolbox, "popundo", t.popundo, "Annuler").gameObject;
        t.undobutton.SetActive(false);
        build.button(t.toolbox, "quit", t.quit, "Quitter");
        t.library = build.ui(t.edittoolbox, "library");
        t.library.AddComponent<libraryui>();

        // Units: one group, one of them on
        ToggleGroup units = t.edittoolbox.AddComponent<ToggleGroup>();
        t.selectm = build.toggle(t.edittoolbox, "selectm", true, "m").gameObject;
        t.selectcm = build.toggle(t.edittoolbox, "selectcm", false, "cm").gameObject;
        t.selectmm = build.toggle(t.edittoolbox, "selectmm", false, "mm").gameObject;
        foreach (GameObject u in new[] { t.selectm, t.selectcm, t.selectmm })
            u.GetComponent<Toggle>().group = units;
        t.selectm.GetComponent<Toggle>().onValueChanged.AddListener(v => t.onm());
        t.selectcm.GetComponent<Toggle>().onValueChanged.AddListener(v => t.oncm());
        t.selectmm.GetComponent<Toggle>().onValueChanged.AddListener(v => t.onmm());

        // The selected object's panel and toolbox with its tabs: transform, physics, label, ios, player mode
        t.panelobject = build.panel(c, "panelobject", null);
        t.panelobjectname = build.text(t.panelobject, "panelobjectname", "");
        t.objecttoolbox = build.panel(t.panelobject, "objecttoolbox", null);
        string[] tabs = { "settransformtab", "setphysictab", "setlabeltab", "setiostab", "setplayermodetab" };
        UnityAction[] tabh = { t.settransformtab, t.setphysictab, t.setlabeltab, t.setiostab, t.setplayermodetab };
        t.objecttabs = new GameObject[tabs.Length];
        t.objecttabsbuttons = new Button[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            GameObject holder = build.ui(t.objecttoolbox, tabs[i] + "tab");
            holder.AddComponent<Image>();
            t.objecttabsbuttons[i] = build.button(holder, tabs[i], tabh[i]);
            t.objecttabs[i] = build.panel(t.objecttoolbox, "tab" + i, null, i == 0);
        }
        string[] rows = { "position", "rotation", "scale", "size" };
        t.tooloboxtransformsif = new InputField[12];
        for (int i = 0; i < 12; i++)
        {
            GameObject row = t.objecttabs[0].transform.Find(rows[i / 3])?.gameObject ?? build.ui(t.objecttabs[0], rows[i / 3]);
            t.tooloboxtransformsif[i] = build.input(row, "xyz"[i % 3].ToString());
            t.tooloboxtransformsif[i].onEndEdit.AddListener(i < 9 ? (UnityAction<string>)(v => t.refreshobjectfromtoolbox()) : v => t.refreshobjectfromtoolbox2());
        }
        t.tooloboxphysicsif = new InputField[4];
        GameObject massrow = build.ui(t.objecttabs[1], "massrow"), matrow = build.ui(t.objecttabs[1], "materialrow");
        string[] phys = { "mass", "staticfriction", "dynamicfriction", "bounciness" };
        for (int i = 0; i < 4; i++)
        {
            t.tooloboxphysicsif[i] = build.input(i == 0 ? massrow : matrow, phys[i]);
            t.tooloboxphysicsif[i].onEndEdit.AddListener(v => t.refreshobjectfromtoolboxphysics());
        }
        t.tooloboxlabelsif = new[] { build.input(t.objecttabs[2], "label") };
        t.tooloboxlabelsif[0].onEndEdit.AddListener(v => t.refreshobjectfromtoolboxlabel());
        string[] perms = { "playercanusescratch", "playercanusepython", "playercanselect", "playercanattachcamera" };
        t.tooloboxplayermodetg = new Toggle[4];
        for (int i = 0; i < 4; i++)
        {
            t.tooloboxplayermodetg[i] = build.toggle(t.objecttabs[4], perms[i], false, perms[i]);
            t.tooloboxplayermodetg[i].onValueChanged.AddListener(v => t.refreshobjectfromplayermode());
        }
        // The program's controls (hidden for an object without a program), the load and save buttons made by savingui
        t.progpanel = build.ui(t.panelobject, "progpanel");
        t.progdropdownobj = build.ui(t.progpanel, "progdropdownobj");
        t.progdropdown = build.dropdown(t.progdropdownobj, "progdropdown", "Manuel", "Scratch", "Python");
        t.progrunning = build.ui(build.ui(t.progpanel, "progrunningrow"), "progrunning");
        t.prognotrunning = build.ui(build.ui(t.progpanel, "prognotrunningrow"), "prognotrunning");
        t.progeditbutton = build.button(t.progpanel, "editprog", t.editprog, "Programmer").gameObject;

        // Dialogs and messages
        t.confirmerasecurrent = build.panel(c, "confirmerasecurrent", "La scène courante va être effacée, continuer ?");
        build.button(t.confirmerasecurrent, "erasecurrentok", t.erasecurrentok, "Oui");
        build.button(t.confirmerasecurrent, "erasecurrentcancel", t.erasecurrentcancel, "Non");
        t.warningquit = build.panel(c, "warningquit", "La scène a été modifiée, quitter quand même ?");
        build.button(t.warningquit, "quitok", t.quitok, "Oui");
        build.button(t.warningquit, "quitcancel", t.quitcancel, "Non");
        t.msgs = messages(c, "Chargement de la scène", "Enregistrement de la scène");
        t.colorpicker = build.ui(c, "colorpicker");
        t.licenseinfo = build.text(c, "licenseinfo", "");
        foreach (string p in new[] { "filesavedlg", "fileloaddlg", "filesaveok", "fileloadok", "scenefileoverwritewarning", "progfileoverwritewarning", "mailpanel", "webicon", "webiconclient", "playeronlyloadbutton" })
            typeof(talsaromain).GetField(p).SetValue(t, build.panel(c, p, null));

        // The player: its toolboxes and the mode buttons (each in a holder the code shows and hides)
        t.playtoolbox = build.panel(c, "playtoolbox", null);
        t.onlyplaytoolbox = build.panel(c, "onlyplaytoolbox", null);
        t.playerprogpanel = build.panel(c, "playerprogpanel", null, true);
        t.split = build.slider(c, "split", 0, 1, 0.01f);
        t.split.onValueChanged.AddListener(v => t.fromsplit());
        t.playplaymode = holder(t.playtoolbox, "playfromplaymode", t.playfromplaymode);
        t.stopplaymode = holder(t.playtoolbox, "stopfromplaymode", t.stopfromplaymode);
        t.playplayonlymode = holder(t.onlyplaytoolbox, "playfromplaymode", t.playfromplaymode);
        t.stopplayonlymode = holder(t.onlyplaytoolbox, "stopfromplaymode", t.stopfromplaymode);
        t.pmanualmode = holder(t.playtoolbox, "playermanualmode", t.playermanualmode);
        t.pscratchmode = holder(t.playtoolbox, "playerscratchmode", t.playerscratchmode);
        t.ppythonmode = holder(t.playtoolbox, "playerpythonmode", t.playerpythonmode);
        t.pmanualmode2 = holder(t.onlyplaytoolbox, "playermanualmode", t.playermanualmode);
        t.pscratchmode2 = holder(t.onlyplaytoolbox, "playerscratchmode", t.playerscratchmode);
        t.ppythonmode2 = holder(t.onlyplaytoolbox, "playerpythonmode", t.playerpythonmode);

        programmingui(t, c);
        savingui(t);
        playerui(t, c);
        t.msubprefabs = partprefabs();

        // The library: the props, then the robots (libraryui gives each a button, and the user's devices that misystems adds)
        List<GameObject> prefabs = new List<GameObject> { cubeprefab(), text3dprefab(), sphereprefab(), stripprefab(), managerprefab(), finishinglineprefab() };
        robotprefabs(prefabs);
        RTPrefabLib lib = db.CreateLib("Systèmes");
        foreach (GameObject p in prefabs)
            lib.CreatePrefab(Host.Prefab(p));

        build.fill(x);
        build.fill(t.MIS);
        build.fill(t);
    }

    // The messages, in the code's order (MSG_LOADOK ... MSG_DELETEERR): loaded, saved, load and save errors, loading, saving,
    // cloned, deleting, deleted, delete error; load and save name what the scene loads and saves, all in French through language
    static GameObject[] messages(GameObject c, string load, string save)
    {
        string done = " : " + language.gettranslation("terminé"), failed = language.gettranslation("Echec :") + " ";
        string delete = language.gettranslation("Supprimer");
        load = language.gettranslation(load);
        save = language.gettranslation(save);
        string[] texts = { load + done, save + done, failed + load, failed + save, language.gettranslation("Chargement en cours..."), save,
            language.gettranslation("Opération réalisée avec succès"), delete + "...", delete + done, failed + delete };
        GameObject[] msgs = new GameObject[texts.Length];
        for (int i = 0; i < texts.Length; i++)
            msgs[i] = build.panel(c, "msg" + i, texts[i]);
        return msgs;
    }

    // The floor of the scene file (named floor: the drone lands on it), its top at the given point
    static void floor(Vector3 top)
    {
        GameObject f = new GameObject("floor");
        f.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        f.transform.position = top - new Vector3(0, 0.5f, 0);
    }

    static Button imagebutton(GameObject parent, string name, UnityAction onclick)
    {
        Button b = build.button(parent, name, onclick);
        b.image = b.gameObject.AddComponent<Image>();
        return b;
    }

    static Sprite editorsprite(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }

    static GameObject holder(GameObject parent, string name, UnityAction onclick)
    {
        return build.ui(build.button(parent, name, onclick).gameObject, "on");
    }

    // A prop: msystem (its key in the library and the files), a body (rigidbody, box collider with a physic material,
    // a unit mesh and its material) and its inspector panel (ios) shown in the toolbox's ios tab when selected
    static GameObject prop(string name, float high)
    {
        GameObject g = new GameObject(name);
        msystem m = g.AddComponent<msystem>();
        m.internalname = name;
        m.defaulthigh = high;
        g.AddComponent<Rigidbody>();
        g.AddComponent<BoxCollider>().material = new PhysicMaterial(name);
        g.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        m.ios = build.panel(null, "ios", null);
        m.ios.transform.SetParent(g.transform, false);
        m.miniconsole = build.panel(null, "miniconsole", null);
        m.miniconsole.transform.SetParent(g.transform, false);
        m.console = build.ui<TMPro.TMP_InputField>(m.miniconsole, "console");
        return g;
    }

    static GameObject cubeprefab()
    {
        cube s = prop("cube", 0.5f).AddComponent<cube>();
        s.bodycolor = colourui(s, s.setbodycolor);
        return s.gameObject;
    }

    static GameObject sphereprefab()
    {
        sphere s = prop("sphere", 0.5f).AddComponent<sphere>();
        s.bodycolor = colourui(s, s.setbodycolor);
        return s.gameObject;
    }

    static GameObject stripprefab()
    {
        strip s = prop("strip", 0.01f).AddComponent<strip>();
        s.gameObject.layer = 8;   // the layer that the mBot's line sensors look at
        s.GetComponent<BoxCollider>().size = new Vector3(1, 0.02f, 1);   // flat on the floor
        s.bodycolor = colourui(s, s.setbodycolor);
        return s.gameObject;
    }

    // A prop's body colour in its panel: the colour shown, and the button that opens the picker
    static Image colourui(Component s, UnityAction setbodycolor)
    {
        GameObject ios = s.GetComponent<msystem>().ios;
        Image bodycolor = build.ui<Image>(ios, "bodycolor");
        build.button(ios, "setbodycolor", setbodycolor, "Couleur");
        return bodycolor;
    }

    static GameObject text3dprefab()
    {
        GameObject g = prop("text3d", 0.5f);
        text3d s = g.AddComponent<text3d>();
        GameObject ios = g.GetComponent<msystem>().ios;
        GameObject tm = new GameObject("text");
        tm.transform.SetParent(g.transform, false);
        s.TM = tm.AddComponent<TextMesh>();
        s.anytime = build.ui(ios, "anytime");
        s.textcolor = build.ui<Image>(ios, "textcolor");
        s.IF = build.input(ios, "thetext");
        uicall u = s.IF.gameObject.AddComponent<uicall>();
        u.target = s;
        u.method = "settext";
        s.IF.onEndEdit.AddListener(u.callstring);
        build.button(ios, "setbodycolor", s.setbodycolor, "Couleur");
        return g;
    }

    static GameObject managerprefab()
    {
        GameObject g = prop("manager", 0f);
        manager s = g.AddComponent<manager>();
        s.manualimage = build.ui(g.GetComponent<msystem>().ios, "manualimage");
        s.autoimage = build.ui(g.GetComponent<msystem>().ios, "autoimage");
        s.whenrun = build.ui(g.GetComponent<msystem>().ios, "whenrun");
        contactmanager cm = g.AddComponent<contactmanager>();
        cm.collider = g.GetComponent<Collider>();
        cm.collider.isTrigger = true;   // the zone counts what enters it (OnTriggerEnter)
        g.GetComponent<Rigidbody>().isKinematic = true;   // the zone stays where it is put
        g.AddComponent<interpretor>();
        g.AddComponent<ipython>();
        return g;
    }

    static GameObject finishinglineprefab()
    {
        GameObject g = prop("finishingline", 0.01f);
        finishingline s = g.AddComponent<finishingline>();
        // the line stays where it is put; its zone counts the systems that cross it (contactmanager)
        g.GetComponent<Rigidbody>().isKinematic = true;
        BoxCollider zone = g.GetComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(4, 1, 0.5f);
        zone.center = new Vector3(0, 0.5f, 0);
        g.AddComponent<contactmanager>().collider = zone;
        s.cards = new GameObject[4];
        for (int i = 0; i < 4; i++)   // four cards standing across the line, each a body of its own
        {
            s.cards[i] = solid(g, "card" + i, new Vector3(i - 1.5f, 0.59f, 0), new Vector3(0.9f, 1.2f, 0.05f), "card", Color.white);
            s.cards[i].AddComponent<Rigidbody>();
        }
        return g;
    }
}

// The library's panel as RLD's prefab library shows it: a button spawning each prefab of its libraries, those added later too
public class libraryui : MonoBehaviour
{
    void Update()
    {
        RTPrefabLibDb db = RTPrefabLibDb.Get;
        for (int l = 0; l < db.NumLibs; l++)
            for (int i = 0; i < db.GetLib(l).NumPrefabs; i++)
            {
                RTPrefab p = db.GetLib(l).GetPrefab(i);
                if (p.UnityPrefab != null && transform.Find(p.UnityPrefab.name) == null)
                    build.button(gameObject, p.UnityPrefab.name, () => RTPrefabLibDb.Get.SpawnPrefab(p), p.UnityPrefab.name);
            }
    }
}
