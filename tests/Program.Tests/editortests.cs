/*
 * Drives the scene editor through the app helper's text commands (show, click, type, mouse, press,
 * release, wait, key, choose) and checks the resulting state on talsaromain, the msystem
 * components and Unity objects. Most tests start from open(), which signs in, resets the menu
 * mode, loads scene 3 and settles. add and select wrap library additions and selection so the
 * toolbox is filled before the next command. Toolbox paths are built from the tb prefix, and field
 * reads one of those rows back out of the show dump. realtime polls frames against the wall clock,
 * and the last two tests call msystem and lands serialization directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RLD;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene 3, the scene editor: behind the licence check, a Standard status
public class editortests
{
    /// <summary>
    /// Looked up on every read, so it always refers to the talsaromain of the scene loaded most
    /// recently, never one left from an earlier load.
    /// </summary>
    static talsaromain T => UnityEngine.Object.FindObjectOfType<talsaromain>();

    // Opens the editor and waits for its messages (the systems list from the server) to close: they last in real time
    static void open()
    {
        app.signedin("3");
        // mode is static and would otherwise carry over from whatever ran before, so it is reset
        // before the load to give every test the same editor start.
        talsaromainmenu.mode = 0;
        app.load(3);
        settle();
    }

    static void settle() => app.settle();

    static msystem[] systems() => UnityEngine.Object.FindObjectsOfType<msystem>();

    static msystem add(string name)
    {
        // Clearing the selection first keeps an object picked in an earlier step from being the
        // selection while the new one is added; GetComponent gives null if the added object has no
        // msystem.
        app.deselect();
        return app.add(name).GetComponent<msystem>();
    }

    static void select(msystem m)
    {
        app.select(m.gameObject);
        // The short wait gives the toolbox time to fill for the new selection before a following
        // command types into it or reads it.
        app.run("wait 0.1");
    }

    /// <summary>
    /// Every inspector field path begins with this prefix; tab0 holds transform, tab1 physics, tab2
    /// label, tab4 player mode.
    /// </summary>
    const string tb = "Canvas/panelobject/objecttoolbox/";

    [Fact]
    public void the_editor_opens_with_its_panels_and_library()
    {
        open();
        string show = app.run("show");
        Assert.Contains("Canvas/edittoolbox/runsim", show);
        Assert.Contains("Canvas/edittoolbox/library/cube", show);
        Assert.Contains("Canvas/licenseinfo text \"Prof Test::2030-06-30\"", show);
        // The Stop button's sprite shows which run state the toolbar displays; a freshly opened
        // editor shows Stop1.
        Assert.Equal("Stop1", T.Stop.image.sprite.name);
        Assert.Empty(systems());
    }

    [Fact]
    public void an_object_added_from_the_library_is_a_system()
    {
        open();
        msystem m = add("cube");
        // Names are numbered per library item in order of addition, so the first cube is #1 and a
        // clone becomes #2.
        Assert.Equal("cube#1", m.displayname);
        Assert.Equal(new Vector3(0, 0.5f, 0), m.transform.position);
        Assert.True(talsaromain.scenechanged);
    }

    [Fact]
    public void selecting_fills_the_toolbox_and_its_fields_edit_the_object()
    {
        open();
        msystem m = add("cube");
        // The object's world position is turned into screen pixels so that the press and release
        // land on it and select it.
        Vector3 p = Camera.main.WorldToScreenPoint(m.transform.position);
        app.run(FormattableString.Invariant($"mouse {p.x} {p.y}"));
        app.run("press");
        app.run("release");
        Assert.Equal(m.gameObject, Assert.Single(talsaromain.selectedObjects));
        // World y 0.5 appears as 0.0500, so with the default unit the fields show one tenth of a
        // world unit.
        Assert.Contains(tb + "tab0/position/y input \"0.0500\"", app.run("show"));
        app.run("type " + tb + "tab0/position/x 1");
        // The same factor in reverse: typing 1 puts the cube at world x 10.
        Assert.Equal(10f, m.transform.position.x, 3);
        app.run("type " + tb + "tab0/rotation/y 90");
        Assert.Equal(90f, m.transform.eulerAngles.y, 2);
        app.run("type " + tb + "tab0/scale/z 2");
        Assert.Equal(2f, m.transform.localScale.z, 3);
        // Text that cannot be parsed leaves the coordinate where it was, here 0.
        app.run("type " + tb + "tab0/position/z abc");
        Assert.Equal(0f, m.transform.position.z, 3);
        app.run("click " + tb + "setphysictabtab/setphysictab");
        Assert.True(T.objecttabs[1].activeSelf);
        Assert.False(T.objecttabs[0].activeSelf);
        app.run("type " + tb + "tab1/massrow/mass 0.25");
        // Mass is scaled too: 0.25 typed gives a Rigidbody mass of 250.
        Assert.Equal(250f, m.GetComponent<Rigidbody>().mass, 2);
        app.run("type " + tb + "tab1/massrow/mass -3");
        // A negative mass is stored as 0 and the body becomes kinematic.
        Assert.Equal(0f, m.GetComponent<Rigidbody>().mass);
        Assert.True(m.GetComponent<Rigidbody>().isKinematic);
        app.run("type " + tb + "tab1/materialrow/bounciness 3");
        // Bounciness above the physics range is clamped, so 3 becomes 1.
        Assert.Equal(1f, m.GetComponent<Collider>().material.bounciness);
        app.run("type " + tb + "tab1/materialrow/staticfriction 0.2");
        Assert.Equal(0.2f, m.GetComponent<Collider>().material.staticFriction, 3);
        app.run("click " + tb + "setlabeltabtab/setlabeltab");
        app.run("type " + tb + "tab2/label Mon cube");
        Assert.Equal("Mon cube", m.displayname);
        app.run("click " + tb + "setplayermodetabtab/setplayermodetab");
        app.run("click " + tb + "tab4/playercanselect");
        Assert.False(m.playercanselect);
        app.run("click Canvas/edittoolbox/selectcm");
        // selectcm sets the unit index to 1 and turns the selectm toggle off.
        Assert.Equal(1, talsaromain.unity);
        Assert.False(T.selectm.GetComponent<Toggle>().isOn);
        app.run("click settransformtab");
        // World x is still 10, now shown as 100.0000: ten per world unit with this choice.
        Assert.Contains(tb + "tab0/position/x input \"100.0000\"", app.run("show"));
        app.run("click Canvas/edittoolbox/selectmm");
        app.run("type " + tb + "tab0/position/x 250");
        // With selectmm a typed 250 becomes world 2.5, so this choice shows a hundred per world
        // unit.
        Assert.Equal(2.5f, m.transform.position.x, 3);
        app.run("click Canvas/edittoolbox/selectm");
        Assert.Equal(0, talsaromain.unity);
        // Back on selectm (unit 0), world 2.5 reads 0.2500 again.
        Assert.Contains(tb + "tab0/position/x input \"0.2500\"", app.run("show"));
    }

    // A drag with the mouse: pressed on the object, moved by (dx, dy) pixels, released (a click when not moved)
    static void drag(msystem m, float dx, float dy)
    {
        // Starts from the object's screen point; dx and dy are added in pixels for the move before
        // the release.
        Vector3 p = Camera.main.WorldToScreenPoint(m.transform.position);
        app.run(FormattableString.Invariant($"mouse {p.x} {p.y}"));
        app.run("press");
        app.run(FormattableString.Invariant($"mouse {p.x + dx} {p.y + dy}"));
        app.run("release");
        // Waits so the gizmo's change reaches the transform and the inspector before the caller
        // reads them.
        app.run("wait 0.2");
    }

    /// <summary>
    /// Returns the first line of the show dump for that row and axis; First throws if the toolbox
    /// has no such field, which fails the test.
    /// </summary>
    static string field(string row, string axis) => app.run("show").Split('\n').First(l => l.StartsWith(tb + "tab0/" + row + "/" + axis + " "));

    [Fact]
    public void the_gizmo_that_is_on_drags_the_selection_and_the_inspector_follows()
    {
        open();
        msystem m = add("cube");
        // A drag with no movement is just a click, which selects the cube and switches on the
        // universal gizmo.
        drag(m, 0, 0);
        RTObjectSelectionGizmos g = RTObjectSelectionGizmos.Get;
        Assert.True(g.GetGizmoById(ObjectSelectionGizmoId.UniversalGizmo).IsEnabled);
        drag(m, 100, 0);
        Assert.Same(m.gameObject, Assert.Single(talsaromain.selectedObjects));
        float x = m.transform.position.x;
        Assert.True(x > 0.1f, "moved to " + x);
        // ipos on the msystem must follow the gizmo's move, not just the transform.
        Assert.Equal(x, m.ipos.x);
        // The inspector shows the world x divided by ten with four decimals, formatted with the
        // invariant culture as the editor's field text is.
        Assert.Contains(FormattableString.Invariant($"input \"{x / 10:0.0000}\""), field("position", "x"));
        // Each click on gizmoselect steps to the next gizmo: universal, then move, then rotation.
        app.run("click gizmoselect");
        Assert.True(g.GetGizmoById(ObjectSelectionGizmoId.MoveGizmo).IsEnabled);
        app.run("click gizmoselect");
        Assert.True(g.GetGizmoById(ObjectSelectionGizmoId.RotationGizmo).IsEnabled);
        drag(m, 90, 0);
        // With the rotation gizmo 90 pixels of horizontal drag give 90 degrees about y.
        Assert.Equal(90f, m.transform.eulerAngles.y, 1);
        Assert.Contains("input \"90.0", field("rotation", "y"));
        // R switches from rotation to scale and turns the rotation gizmo off.
        app.run("key R");
        Assert.True(g.GetGizmoById(ObjectSelectionGizmoId.ScaleGizmo).IsEnabled);
        Assert.False(g.GetGizmoById(ObjectSelectionGizmoId.RotationGizmo).IsEnabled);
        drag(m, 0, 100);
        // 100 pixels upward on the scale gizmo double the x scale.
        Assert.Equal(2f, m.transform.localScale.x, 3);
        Assert.Contains("input \"2.0000\"", field("scale", "x"));
    }

    [Fact]
    public void the_editors_toolboxes_go_with_their_editors()
    {
        programeditor.open(2);
        // Twelve frames give the program editor and its toolbox time to appear.
        Host.RunFrames(12);
        Assert.Contains("pythontoolbox/exitpython button", app.run("show"));
        app.run("click exitpython");
        Assert.DoesNotContain("pythontoolbox", app.run("show"));
        // A second click on exitpython after its toolbox is gone must produce no exception in the
        // command's output.
        Assert.DoesNotContain("Exception", app.run("click exitpython"));
        openblocks();
        Assert.Contains("scratchtoolbox/onblock button", app.run("show"));
        app.run("click exitscratch");
        Assert.DoesNotContain("scratchtoolbox", app.run("show"));
    }

    // The block editor of an mBot: Programmer with "Scratch", then the click's release (on the mBot) opens it
    static GameObject openblocks()
    {
        // The object returned by programeditor.open(1) is the one clicked, so its release opens
        // the block editor.
        GameObject g = programeditor.open(1);
        Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
        app.run(FormattableString.Invariant($"mouse {p.x} {p.y}"));
        app.run("press");
        app.run("release");
        return g;
    }

    [Fact]
    public void the_program_controls_show_only_for_a_programmable_object()
    {
        open();
        select(add("cube"));
        string show = app.run("show");
        Assert.Contains("panelobjectname", show);
        // A plain cube shows the object name but none of these four program controls.
        foreach (string b in new[] { "progdropdown", "editprog", "saveprog", "loadprog" })
            Assert.DoesNotContain(b, show);
        select(add("mBot"));
        Assert.Contains("progpanel/progdropdownobj/progdropdown dropdown", app.run("show"));
        // Choosing entry 1 in the program dropdown is what makes the edit button appear.
        app.run("choose progdropdown 1");
        Assert.Contains("progpanel/editprog button", app.run("show"));
    }

    [Fact]
    public void the_toolbox_is_out_of_use_while_an_editor_is_open()
    {
        GameObject g = openblocks();
        // While the block editor is open the delete button is not shown, yet the click is still
        // sent to prove it has no effect.
        Assert.DoesNotContain("toolbox/deleteobject", app.run("show"));
        app.run("click deleteobject");
        settle();
        // Unity's overloaded comparison treats a destroyed object as null, so this shows the
        // object survived the click.
        Assert.True(g != null);
        app.run("click exitscratch");
        settle();
        Assert.Contains("edittoolbox/toolbox/deleteobject", app.run("show"));
    }

    [Fact]
    public void one_unit_stays_on()
    {
        open();
        // Clicking the unit toggle that is already on leaves it on.
        app.run("click selectm");
        Assert.True(T.selectm.GetComponent<Toggle>().isOn);
        app.run("click selectmm");
        Assert.Equal(2, talsaromain.unity);
        // A repeated click on selectmm leaves it on; exactly one unit toggle stays on.
        app.run("click selectmm");
        Assert.True(T.selectmm.GetComponent<Toggle>().isOn);
        Assert.False(T.selectm.GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void a_device_saved_in_the_device_editor_is_added_from_the_scene_editors_library()
    {
        app.signedin("2");
        // Scene 4 is the device editor; the saved device is then looked for in the scene editor's
        // library.
        app.load(4);
        app.run("click basicbody");
        talsarodeviceeditor ed = UnityEngine.Object.FindObjectOfType<talsarodeviceeditor>();
        Assert.True(realtime(() => ed.toolbox.activeInHierarchy));
        app.run("click save");
        // The save dialog is answered with the name that must later show up as a library button.
        app.pick("robot17");
        Assert.True(realtime(() => ed.msgs[1].activeSelf));
        talsaromainmenu.mode = 0;
        app.load(3);
        settle();
        Assert.Contains("Canvas/edittoolbox/library/robot17 button", app.run("show"));
        app.run("click Canvas/edittoolbox/library/robot17");
        // Adding the saved device yields a substub object, waited for in real time.
        Assert.True(realtime(() => UnityEngine.Object.FindObjectOfType<substub>() != null));
    }

    // Frames while real time passes (the messages count it), until the condition holds
    static bool realtime(Func<bool> done)
    {
        // TickCount counts milliseconds, so the loop gives up after about eight seconds.
        int end = Environment.TickCount + 8000;
        while (!done() && Environment.TickCount < end)
        {
            Host.RunFrames(1);
            // Sleeping lets wall-clock time pass between frames, since the awaited messages count
            // real time.
            System.Threading.Thread.Sleep(5);
        }
        // done is checked once more, so a condition that came true just at the deadline still
        // passes.
        return done();
    }

    [Fact]
    public void nothing_stray_on_the_screens()
    {
        open();
        // Exactly one keystats may exist once the editor is open.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<keystats>());
        foreach (int scene in new[] { 2, 3, 4, 5, 6, 7 })
        {
            // Every scene is loaded from a fresh sign-in so no screen inherits state from the
            // previous one.
            app.signedin("2");
            app.load(scene);
            Assert.DoesNotContain("passwordIF", app.run("show"));
        }
    }

    // The floor under the ground (for the physics) has nothing drawn; a click on it clears the selection
    [Fact]
    public void a_click_on_the_ground_clears_the_selection_and_the_view_stays()
    {
        app.signedin("2");
        app.load(2);
        // Enters the level editor, adds a cube, selects it at screen centre and moves it to field
        // x 0.3.
        foreach (string c in new[] { "click onleveleditor", "wait 3", "click Canvas/edittoolbox/library/cube", "wait 0.5",
            "mouse 960 493", "press", "release", "type " + tb + "tab0/position/x 0.3", "wait 0.3" })
            app.run(c);
        // The moved cube is drawn 281 pixels right of centre, at 1241.
        Assert.Contains("cube(Clone) 3d at 1241 493", app.run("show"));
        // A click at the screen corner hits the ground, clearing the selection so the object
        // toolbox disappears.
        foreach (string c in new[] { "mouse 5 5", "press", "release" })
            app.run(c);
        Assert.DoesNotContain(tb, app.run("show"));
        foreach (string c in new[] { "click Canvas/edittoolbox/library/sphere", "wait 0.5" })
            app.run(c);
        string show = app.run("show");
        // The view did not move: the cube is still at 1241 and the new sphere appears at centre,
        // 960.
        Assert.Contains("cube(Clone) 3d at 1241 493", show);
        Assert.Contains("sphere(Clone) 3d at 960 493", show);
    }

    [Fact]
    public void clone_delete_snap_and_fit_to_view()
    {
        open();
        msystem m = add("cube");
        select(m);
        app.run("click cloneobject");
        settle();
        Assert.Equal(2, systems().Length);
        // The clone is numbered after the original, as cube#2.
        Assert.Contains(systems(), s => s.displayname == "cube#2");
        app.run("click deleteobject");
        settle();
        Assert.Single(systems());
        select(systems()[0]);
        app.run("click snapobject");
        // snapobject works by making LeftBracket the global active hotkey; it is reset at once
        // because the field is static.
        Assert.Equal(KeyCode.LeftBracket, Hotkeys.globalactivekey);
        Hotkeys.globalactivekey = KeyCode.None;
        // The camera is moved far off so that fittoview must bring it back within 10 units of the
        // cube.
        Camera.main.transform.position = new Vector3(0, 0, -100);
        app.run("click fittoview");
        Assert.True((Camera.main.transform.position - m.transform.position).magnitude < 10);
    }

    [Fact]
    public void a_new_scene_asks_when_the_scene_changed()
    {
        open();
        add("cube");
        app.run("click newscene");
        // The confirmation appears because adding the cube marked the scene as changed.
        Assert.Contains("Canvas/confirmerasecurrent/message", app.run("show"));
        app.run("click erasecurrentcancel");
        Assert.Null(GameObject.Find("Canvas/confirmerasecurrent"));
        Assert.Single(systems());
        app.run("click newscene");
        app.run("click erasecurrentok");
        Assert.Empty(systems());
        // Erasing clears both the objects and the changed flag.
        Assert.False(talsaromain.scenechanged);
    }

    [Fact]
    public void undo_restores_the_previous_state()
    {
        open();
        msystem m = add("cube");
        select(m);
        app.run("type " + tb + "tab0/position/x 1");
        // The undo button is shown once there is something to undo.
        Assert.Contains("Canvas/edittoolbox/toolbox/popundo", app.run("show"));
        // The first undo reverts the position edit; the second removes the added cube.
        app.run("click popundo");
        settle();
        msystem back = Assert.Single(systems());
        Assert.Equal(new Vector3(0, 0.5f, 0), back.transform.position);
        app.run("click popundo");
        settle();
        Assert.Empty(systems());
    }

    [Fact]
    public void simulate_runs_stops_and_resets()
    {
        open();
        msystem m = add("cube");
        app.run("click runsim");
        // Running turns on Unity's automatic physics stepping and marks each system as running.
        Assert.True(Physics.autoSimulation);
        Assert.True(m.isruning);
        Assert.Equal("Run1", T.Run.image.sprite.name);
        m.GetComponent<Rigidbody>().velocity = new Vector3(4, 0, 0);   // it slides on the floor: friction stops it after 1.4
        app.run("wait 1");
        Assert.True(m.transform.position.x > 0.5f);
        app.run("click stopsim");
        Assert.False(Physics.autoSimulation);
        Assert.False(m.isruning);
        // Reset puts the cube back at its start position after the slide.
        app.run("click resetsim");
        settle();
        Assert.Equal(new Vector3(0, 0.5f, 0), m.transform.position);
    }

    [Fact]
    public void props_colour_and_text()
    {
        open();
        msystem c = add("cube");
        select(c);
        // Moving each object off the spawn point keeps the next one from landing on top of it.
        app.run("type " + tb + "tab0/position/x 0.5");   // put aside: the next objects come at the same place
        app.run("click setiostab");
        app.run("click setbodycolor");
        // The picker takes a six-digit hex colour; FF0000 must end up as exactly Color.red.
        app.run("type UI_ColorPicker/hex FF0000");
        app.run("click UI_ColorPicker/ok");
        settle();
        Assert.Equal(Color.red, c.GetComponent<Renderer>().material.GetColor("_Color"));
        // The cube keeps its own record of the body colour besides the renderer's material.
        Assert.Equal(Color.red, c.GetComponent<cube>().bodycolor.color);
        msystem t = add("text3d");
        select(t);
        app.run("click settransformtab");
        app.run("type " + tb + "tab0/position/x -0.5");
        app.run("click setiostab");
        // For text3d the I/O tab edits the TextMesh text and colour instead of a material.
        app.run("type thetext Bonjour");
        Assert.Equal("Bonjour", t.GetComponent<text3d>().TM.text);
        app.run("click setbodycolor");
        app.run("type UI_ColorPicker/hex 00FF00");
        app.run("click UI_ColorPicker/ok");
        Assert.Equal(Color.green, t.GetComponent<text3d>().TM.color);
        foreach (string p in new[] { "sphere", "strip" })
        {
            msystem s = add(p);
            select(s);
            app.run("click settransformtab");
            app.run("type " + tb + "tab0/position/z 0.5");
            app.run("click setiostab");
            app.run("click setbodycolor");
            app.run("type UI_ColorPicker/hex 0000FF");
            app.run("click UI_ColorPicker/ok");
            Assert.Equal(Color.blue, s.GetComponent<Renderer>().material.GetColor("_Color"));
        }
    }

    [Fact]
    public void quit_asks_when_changed_then_goes_to_the_menu()
    {
        open();
        add("cube");
        app.run("click quit");
        Assert.Contains("Canvas/warningquit/quitok", app.run("show"));
        app.run("click quitcancel");
        // Cancel keeps scene 3 active; confirming goes to scene 2.
        Assert.Equal(3, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        app.run("click quit");
        app.run("click quitok");
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void msystem_saves_loads_and_resets()
    {
        open();
        msystem c = add("cube");
        c.GetComponent<Renderer>().material.SetColor("_Color", Color.red);
        // save appends to the array given by reference, so it starts empty.
        byte[] b = new byte[0];
        c.save(ref b);
        msystem d = add("cube");
        // The first four bytes of the saved array are dropped before it is handed to load as
        // deferred data.
        d.deferedload = b.Skip(4).ToArray();
        d.load();
        Assert.Equal(Color.red, d.GetComponent<Renderer>().material.GetColor("_Color"));
        d.transform.position = new Vector3(5, 5, 5);
        d.GetComponent<Rigidbody>().mass = 7;
        // restore puts back the position and mass the object had when added, undoing both changes
        // above.
        d.restore();
        Assert.Equal(new Vector3(0, 0.5f, 0), d.transform.position);
        Assert.Equal(1f, d.GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void lands_round_trips_a_small_tree()
    {
        // Built directly with no scene load, so only lands' own conversion is exercised.
        GameObject root = new GameObject("robot");
        root.AddComponent<Rigidbody>().mass = 2;
        GameObject wheel = new GameObject("wheel");
        wheel.transform.SetParent(root.transform, false);
        wheel.transform.localPosition = new Vector3(1, 2, 3);
        // Only the root is listed; the wheel must come back as its child with name and local
        // position intact.
        byte[] b = lands.objectstobytes(new List<GameObject> { root });
        List<GameObject> back = lands.bytestoobjects(b);
        GameObject r = back[0];
        Assert.Equal("robot", r.name);
        Assert.Equal(2f, r.GetComponent<Rigidbody>().mass);
        Assert.Equal("wheel", r.transform.GetChild(0).name);
        Assert.Equal(new Vector3(1, 2, 3), r.transform.GetChild(0).localPosition);
    }
}
