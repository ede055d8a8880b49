/*
 * Builds devices in the device editor by sending console commands, then checks the parts, the
 * inspector, files, the server and the scene editor's library against the program's objects.
 * body() signs in, loads scene 4 and creates the body, so every test calls it first. add() and
 * select() then click the body's node in the device tree and then a library button or a node.
 * prop() reads the inspector's row paths out of the show output so that type and click can reach
 * its editors. The static talsarodeviceeditor.mdevices list is what the tests count and index,
 * with the body at 0 and each new part appended. realtime() and idle() hold the next click until
 * the editor's timed messages and file browser are gone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The device editor (scene 4, Premium) and custom devices in the scene editor
public class devicetests
{
    /// <summary>
    /// Looked up again on each use, because every app.load replaces the scene and with it the
    /// previous editor.
    /// </summary>
    static talsarodeviceeditor ed => Object.FindObjectOfType<talsarodeviceeditor>();

    // A click on the part's node in the device tree
    internal static void select(GameObject g)
    {
        // The device tree labels its nodes by position in mdevices, so the index found here is the
        // id that the tree's data carries.
        string id = "" + talsarodeviceeditor.mdevices.FindIndex(d => d.o == g);
        // The node's displayed name comes from the tree's own data, not from the GameObject, since
        // the two can differ once a part is renamed.
        string n = ed.DeviceTree.data.series.SelectMany(s => s.dataList).First(d => d.id == id).name;
        // Nodes that share a name are told apart by a "#id" suffix, so that form is used when a
        // child named so exists; otherwise the plain name is the node's path.
        app.run("click \"Canvas/DeviceTree/" + (ed.DeviceTree.transform.Find(n + "#" + id) != null ? n + "#" + id : n) + "\"");
        // The inspector rebuilds its rows over the following frames, and prop() needs them in
        // place.
        Host.RunFrames(3);
    }

    // The editor behind the licence check (Premium), a body from the library
    static GameObject body()
    {
        // Status "2" is the Premium level that the device editor's licence check requires.
        app.signedin("2");
        app.load(4);
        // On an empty editor the click makes exactly one device, the body, which is why Single
        // holds and index 0 is returned.
        app.run("click basicbody");
        Assert.Single(talsarodeviceeditor.mdevices);
        return talsarodeviceeditor.mdevices[0].o;
    }

    // A part added to the body (the body selected: the part becomes its child)
    static GameObject add(GameObject b, string part)
    {
        select(b);
        app.run("click " + part);
        Host.RunFrames(3);
        // Each library click appends to mdevices, so the last entry is the part just created.
        return talsarodeviceeditor.mdevices[talsarodeviceeditor.mdevices.Count - 1].o;
    }

    /// <summary>
    /// Nine part buttons, so the body plus all of them makes the ten devices counted below.
    /// </summary>
    static readonly string[] all = { "basicwheel", "basicrotation", "ledrgb", "ledonecolor", "sensordistance", "sensorline", "sensorcolor", "sensorproximity", "basicsphere" };

    [Fact]
    public void a_device_is_built_from_the_library_and_the_tree_shows_its_parts()
    {
        GameObject b = body();
        foreach (string p in all)
            Assert.Equal(b.transform, add(b, p).transform.parent);
        // One body plus the nine parts of all gives 10.
        Assert.Equal(10, talsarodeviceeditor.mdevices.Count);
        for (int i = 1; i < 10; i++)
            Assert.Equal(0, talsarodeviceeditor.mdevices[i].parent);
        int items = 0;
        foreach (var s in ed.DeviceTree.data.series)
            items += s.dataList.Count;
        // Only a lower bound is checked: the tree's series may hold more items than there are
        // devices.
        Assert.True(items >= 10, "tree items " + items);
    }

    // The inspector's editor for a property (by its French title): its row's path, as show gives it
    static string prop(string title)
    {
        // The row is found by its title's text line; the row path is the part of that line before
        // "/title text ".
        string line = app.run("show").Split('\n').First(l => l.Contains("/content/prop") && l.EndsWith("/title text \"" + title + "\""));
        return line.Substring(0, line.LastIndexOf("/title text "));
    }

    [Fact]
    public void the_inspector_edits_a_parts_properties()
    {
        GameObject b = body();
        GameObject w = add(b, "basicwheel");
        GameObject s = add(b, "basicrotation");
        GameObject led = add(b, "ledonecolor");
        select(b);
        string pos = prop("Position (m)");
        app.run("type " + pos + "/x 1.5");
        app.run("type " + pos + "/z -2");
        // For example, 1.5 and -2 typed into x and z give local coordinates 15 and -20, with y
        // left at 0.
        Assert.Equal(new Vector3(15, 0, -20), b.transform.localPosition); // metres typed, 1 unit = 10 cm
        app.run("type " + prop("Rotation (degrés)") + "/y 90");
        Assert.Equal(90, b.transform.localEulerAngles.y, 2);
        app.run("type " + prop("Masse (Kg)") + "/value 2.5");
        // The mass typed in the inspector goes straight to the body's Rigidbody.
        Assert.Equal(2.5f, b.GetComponent<Rigidbody>().mass);
        app.run("type " + prop("Nom") + "/value Rover");
        Assert.Equal("Rover", b.GetComponent<midevice>().devicename);
        string visible = prop("Visible");
        // The Visible editor is a toggle: the first click clears msubsystem.visibility and the
        // second sets it again.
        app.run("click " + visible + "/value");
        Assert.False(b.GetComponent<msubsystem>().visibility);
        app.run("click " + visible + "/value");
        Assert.True(b.GetComponent<msubsystem>().visibility);
        app.run("type " + prop("Echelle") + "/x 2");
        Assert.Equal(2, b.transform.localScale.x, 3);

        select(w);
        // A click on the Motorisé toggle of a fresh wheel turns usemotor on.
        app.run("click " + prop("Motorisé") + "/value");
        Assert.True(w.GetComponent<subbasicwheel>().usemotor);
        app.run("type " + prop("Vitesse maximale (degrés/s)") + "/value 120");
        Assert.Equal(120, w.GetComponent<subbasicwheel>().maxspeed);
        app.run("type " + prop("Nom") + "/value left");
        Assert.Equal("left", w.GetComponent<misubdevice>().subdevicename);
        select(s);
        app.run("type " + prop("Angle") + "/value 45");
        Assert.Equal(45, s.GetComponent<subbasicrotation>().targetposition);
        select(led);
        // The colour is set through the picker window: getcolor opens it, a hex value is typed,
        // and ok applies it to ledcolor.
        app.run("click " + prop("Couleur") + "/getcolor");
        app.run("type UI_ColorPicker/hex 00FF00");
        app.run("click UI_ColorPicker/ok");
        Color32 c = led.GetComponent<subledonecolor>().ledcolor;
        Assert.Equal((0, 255, 0), (c.r, c.g, c.b));
    }

    /// <summary>
    /// A new GUID in each name keeps files from separate calls and runs apart in the shared temp
    /// folder.
    /// </summary>
    static string tempfile(string name) => Path.Combine(Path.GetTempPath(), "talsarodevice-" + System.Guid.NewGuid().ToString("N") + name);

    // A 100x100 PNG of one colour, and a GLB holding one triangle
    static string png(Color32 c)
    {
        Texture2D t = new Texture2D(100, 100);
        // 100 by 100 gives 10000 pixels, all of one colour.
        Color32[] px = new Color32[10000];
        for (int i = 0; i < px.Length; i++)
            px[i] = c;
        t.SetPixels32(px);
        // Apply uploads the pixels before EncodeToPNG reads the texture.
        t.Apply();
        string f = tempfile(".png");
        File.WriteAllBytes(f, t.EncodeToPNG());
        return f;
    }

    static string glb()
    {
        var model = SharpGLTF.Schema2.ModelRoot.CreateModel();
        // Three vertices of three floats at 4 bytes each make 36 bytes, and three int indices make
        // 12 bytes.
        byte[] v = new byte[36], ix = new byte[12];
        System.Buffer.BlockCopy(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, 0, v, 0, 36);
        System.Buffer.BlockCopy(new int[] { 0, 1, 2 }, 0, ix, 0, 12);
        var pos = model.CreateAccessor();
        // The accessor reads 3 VEC3 float items from byte offset 0, which are the triangle's
        // corners (0,0,0), (1,0,0) and (0,1,0).
        pos.SetVertexData(model.UseBufferView(v, 0, 36, 0, SharpGLTF.Schema2.BufferMode.ARRAY_BUFFER), 0, 3, SharpGLTF.Schema2.DimensionType.VEC3, SharpGLTF.Schema2.EncodingType.FLOAT, false);
        var ind = model.CreateAccessor();
        ind.SetIndexData(model.UseBufferView(ix, 0, 12, 0, SharpGLTF.Schema2.BufferMode.ELEMENT_ARRAY_BUFFER), 0, 3, SharpGLTF.Schema2.IndexEncodingType.UNSIGNED_INT);
        var mesh = model.CreateMesh("tri");
        var pr = mesh.CreatePrimitive();
        pr.SetVertexAccessor("POSITION", pos);
        pr.SetIndexAccessor(ind);
        // The mesh is attached to a node in a scene, so the saved GLB has geometry that a loader
        // can reach.
        model.UseScene("s").CreateNode("n").Mesh = mesh;
        string f = tempfile(".glb");
        model.SaveGLB(f);
        return f;
    }

    [Fact]
    public void a_vignette_and_a_geometry_are_loaded_from_files()
    {
        GameObject b = body();
        select(b);
        app.run("click " + prop("Charger la vignette") + "/onbutton2");
        // pick() waits for the file browser that the onbutton2 click opens, then types the PNG's
        // full path and presses ok.
        app.pick(png(new Color32(10, 20, 30, 255)));
        Assert.NotNull(subbasicbody.vignette);
        Assert.Equal((100, 100), (subbasicbody.vignette.width, subbasicbody.vignette.height));
        // The image is one colour, so any pixel, here index 5, must equal the colour written.
        Assert.Equal(new Color32(10, 20, 30, 255), subbasicbody.vignette.GetPixels32()[5]);
        // The inspector's preview RawImage shows the loaded texture, so its width is also 100.
        Assert.Equal(100, Object.FindObjectsOfType<uiprop>().First(u => u.title.text == "Charger la vignette").GetComponentInChildren<UnityEngine.UI.RawImage>().texture.width);

        GameObject g = add(b, "geometrycustom");
        int before = g.GetComponent<MeshFilter>().sharedMesh.vertexCount;
        select(g);
        app.run("click " + prop("Charger la géométrie") + "/onbutton");
        app.pick(glb());
        Host.RunFrames(2);
        // The GLB holds one triangle of 3 vertices, and these are added to the mesh that the
        // geometry already had.
        Assert.Equal(before + 3, g.GetComponent<MeshFilter>().sharedMesh.vertexCount);
    }

    [Fact]
    public void normalize_duplicate_merge_delete_clear_and_fit_to_view()
    {
        GameObject b = body();
        GameObject w = add(b, "basicwheel");
        add(b, "ledrgb");
        // The width is taken before scaling, so the baked result can be compared with it.
        float x = w.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
        w.transform.localScale = new Vector3(2, 1, 1);
        select(w);
        app.run("click normalize");
        Assert.Equal(Vector3.one, w.transform.localScale);
        // Normalize resets the scale to one and bakes the old x scale of 2 into the mesh, so its
        // bounds become twice as wide.
        Assert.Equal(2 * x, w.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 3);

        app.run("click duplicate");
        Host.RunFrames(12);
        // Body, wheel and RGB LED make 3 devices, and the duplicated wheel makes 4.
        Assert.Equal(4, talsarodeviceeditor.mdevices.Count);
        Assert.Equal(2, b.GetComponentsInChildren<subbasicwheel>().Length);

        // a child object merged into a custom geometry's mesh
        GameObject g = add(b, "geometrycustom");
        int before = g.GetComponent<MeshFilter>().sharedMesh.vertexCount;
        GameObject child = new GameObject("child");
        // The child gets a copy of the geometry's own mesh, so merging it in doubles the vertex
        // count.
        child.AddComponent<MeshFilter>().sharedMesh = Object.Instantiate(g.GetComponent<MeshFilter>().sharedMesh);
        child.AddComponent<MeshRenderer>();
        child.transform.SetParent(g.transform, false);
        select(g);
        // The new child is not in mdevices; the merge reads it from the geometry's transform
        // children.
        app.run("click mergewithsubobjects");
        Assert.Equal(2 * before, g.GetComponent<MeshFilter>().sharedMesh.vertexCount);

        select(w);
        app.run("click deleteitem");
        Host.RunFrames(12);
        // The custom geometry made 5 devices and deleting the first wheel brings the count back to
        // 4; one subbasicwheel, the duplicate, remains.
        Assert.Equal(4, talsarodeviceeditor.mdevices.Count);
        Assert.Single(b.GetComponentsInChildren<subbasicwheel>());

        Camera cam = Camera.main;
        // The camera's position before the click, so that fit to view can be seen to move it.
        Vector3 at = cam.transform.position;
        select(b);
        app.run("click fittoview");
        Assert.NotEqual(at, cam.transform.position);

        app.run("click clear");
        Host.RunFrames(2);
        // Clear empties mdevices and destroys every msubsystem in the scene.
        Assert.Empty(talsarodeviceeditor.mdevices);
        Assert.Empty(Object.FindObjectsOfType<msubsystem>());
    }

    [Fact]
    public void the_device_simulates_in_the_editor_and_stop_restores_it()
    {
        GameObject b = body();
        GameObject w = add(b, "basicwheel");
        GameObject s = add(b, "basicrotation");
        List<GameObject> sensors = new List<GameObject>();
        foreach (string n in new[] { "sensordistance", "sensorline", "sensorcolor", "sensorproximity" })
            sensors.Add(add(b, n));
        select(w);
        app.run("click " + prop("Motorisé") + "/value");
        app.run("type " + prop("Vitesse maximale (degrés/s)") + "/value 90");
        select(s);
        app.run("click " + prop("Motorisé") + "/value");
        app.run("type " + prop("Angle") + "/value 45");
        // On the rotation part the same Motorisé toggle is seen to turn usespring on.
        Assert.True(s.GetComponent<subbasicrotation>().usespring);

        // an object in front: a red system that the sensors see
        GameObject target = GameObject.CreatePrimitive(PrimitiveType.Cube);
        target.AddComponent<msystem>();
        target.AddComponent<Rigidbody>().isKinematic = true;
        target.GetComponent<Collider>().isTrigger = true;   // it stays where it is put, in the sensors (a solid one would push the device away)
        target.GetComponent<Renderer>().material.SetColor("_Color", Color.red);
        // 0.3 units in front of the origin, close enough for the four sensors to take the cube
        // into incontact.
        target.transform.position = new Vector3(0, 0, 0.3f);

        // The rotations before play, so that stop can be seen to put them back.
        Quaternion w0 = w.transform.localRotation, s0 = s.transform.localRotation;
        app.run("click play");
        // Play turns Physics.autoSimulation on and stop turns it off again, as the assertion after
        // stop checks.
        Assert.True(Physics.autoSimulation);
        Host.RunFrames(50);
        Assert.NotEqual(w0, w.transform.localRotation);
        Assert.NotEqual(s0, s.transform.localRotation);
        Assert.Contains(target, sensors[0].GetComponent<subsensordistance>().incontact);
        Assert.Contains(target, sensors[1].GetComponent<subsensorline>().incontact);
        Assert.Contains(target, sensors[2].GetComponent<subsensorcolor>().incontact);
        Assert.Contains(target, sensors[3].GetComponent<subsensorproximity>().incontact);
        // The four slots are written back by the invoke, as happens for ref or out parameters
        // through reflection, which is how the colour is read from a[1..3].
        object[] a = { 0f, 0f, 0f, 0f };
        Assert.True((bool)typeof(subsensorcolor).GetMethod("getshortest", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(sensors[2].GetComponent<subsensorcolor>(), a));
        // (1, 0, 0) are the red, green and blue values of Color.red, the colour given to the cube.
        Assert.Equal((1f, 0f, 0f), ((float)a[1], (float)a[2], (float)a[3]));

        app.run("click stop");
        Assert.False(Physics.autoSimulation);
        Assert.Equal(w0, w.transform.localRotation);
        Assert.Equal(s0, s.transform.localRotation);
        Assert.Empty(sensors[0].GetComponent<subsensordistance>().incontact);
    }

    // Frames with real time passing, until the condition holds: the editor's messages count Environment.TickCount
    // and keep the toolbox hidden while one shows
    static bool realtime(System.Func<bool> done, int ms = 8000)
    {
        // A deadline of 8 seconds by default, measured in milliseconds from TickCount.
        int end = System.Environment.TickCount + ms;
        while (!done() && System.Environment.TickCount < end)
        {
            Host.RunFrames(1);
            // The sleep lets real time pass between frames, which frame stepping alone does not.
            Thread.Sleep(5);
        }
        return done();
    }

    /// <summary>
    /// Idle means the toolbox shows again, no file browser is open, and the editor's private msg
    /// field is null.
    /// </summary>
    static bool idle() => realtime(() => ed.toolbox.activeInHierarchy && GameObject.Find("FileBrowser") == null
        && (Object)typeof(talsarodeviceeditor).GetField("msg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ed) == null);

    [Fact]
    public void a_device_is_saved_listed_loaded_and_deleted_on_the_server()
    {
        GameObject b = body();
        select(add(b, "basicwheel"));
        app.run("type " + prop("Nom") + "/value left");
        select(b);
        app.run("type " + prop("Catégorie") + "/value cars");
        app.run("click " + prop("Charger la vignette") + "/onbutton2");
        app.pick(png(new Color32(200, 100, 50, 255)));
        // The vignette's loading message must close before save can be clicked.
        Assert.True(idle());

        app.run("click save");
        app.pick("robot1");
        Assert.True(realtime(() => ed.msgs[1].activeSelf)); // saveok
        // After the save, the editor shows the name given in the browser.
        Assert.Equal("robot1", ed.filename2.text);
        Assert.True(idle());

        app.run("click clear");
        Assert.Empty(talsarodeviceeditor.mdevices);
        app.run("click load");
        Assert.True(app.until(() => GameObject.Find("FileBrowser") != null));
        // cloudfiles is the list of names that the browser got from the server.
        Assert.Contains("robot1", SimpleFileBrowser.FileBrowserHelpers.cloudfiles);
        Assert.Contains("FileBrowser/entries/robot1", app.run("show"));
        app.run("click FileBrowser/entries/robot1");
        app.run("click FileBrowser/ok");
        // The load is asynchronous, and the wheel joins the body as the second device, which makes
        // 2.
        Assert.True(realtime(() => talsarodeviceeditor.mdevices.Count == 2));
        GameObject back = talsarodeviceeditor.mdevices[0].o;
        Assert.Equal("cars", back.GetComponent<midevice>().catname);
        Assert.Equal("left", talsarodeviceeditor.mdevices[1].o.GetComponent<misubdevice>().subdevicename);
        // The reloaded wheel keeps its parent index 0, so it sits under the body again.
        Assert.Equal(0, talsarodeviceeditor.mdevices[1].parent);
        Assert.True(idle());

        app.run("click load");
        Assert.True(app.until(() => GameObject.Find("FileBrowser") != null));
        app.run("click FileBrowser/entries/robot1");
        app.run("click FileBrowser/delete");
        // Oui confirms the delete question that the browser asks.
        app.run("click Oui");
        Assert.True(realtime(() => ed.msgs[8].activeSelf)); // deleteok
        Assert.True(idle());
        app.run("click load");
        Assert.True(app.until(() => GameObject.Find("FileBrowser") != null));
        Assert.DoesNotContain("robot1", SimpleFileBrowser.FileBrowserHelpers.cloudfiles);
        app.run("click FileBrowser/cancel");
        Assert.True(idle());

        app.run("click quit");
        // Quit leaves the device editor for the scene with build index 2.
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    static readonly System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    [Fact]
    public void the_custom_device_is_in_the_scene_editors_library_spawns_and_answers_programs()
    {
        GameObject b = body();
        GameObject w = add(b, "basicwheel");
        GameObject d = add(b, "sensordistance");
        select(b);
        // The value is in quotes because it holds a space.
        app.run("type " + prop("Nom") + "/value \"My Robot\"");
        app.run("type " + prop("Catégorie") + "/value robots");
        app.run("click " + prop("Charger la vignette") + "/onbutton2");
        app.pick(png(new Color32(1, 2, 3, 255)));
        select(w);
        app.run("click " + prop("Motorisé") + "/value");
        app.run("type " + prop("Nom") + "/value left");
        select(d);
        app.run("type " + prop("Nom") + "/value front");
        Assert.True(idle());
        app.run("click save");
        app.pick("robot7");
        Assert.True(realtime(() => ed.msgs[1].activeSelf)); // saveok

        // the scene editor lists it (misystems.load/doload) in its category, with its icon
        app.load(3);
        // The library's prefabs come from the server over later frames, so the test waits until
        // robot7 is among them.
        Assert.True(app.until(() => misystems.prefabs != null && System.Array.Exists(misystems.prefabs, p => p.UnityPrefab.name == "robot7")));
        RLD.RTPrefab pf = System.Array.Find(misystems.prefabs, p => p.UnityPrefab.name == "robot7");
        // The library icon is the saved vignette, so its pixel 0 carries the colour given to the
        // PNG.
        Assert.Equal(new Color32(1, 2, 3, 255), ((Texture2D)pf.PreviewTexture).GetPixels32()[0]);
        talsaromain t = Object.FindObjectOfType<talsaromain>();

        // spawned: misystems.spawn -> xyz.loaddevice -> the parts from lands' format, under a substub
        app.settle();
        // The click comes after settle, because the scene editor's messages disable interaction
        // while they show.
        app.run("click Canvas/edittoolbox/library/robot7");
        Assert.True(app.until(() => Object.FindObjectOfType<substub>() != null));
        substub ss = Object.FindObjectOfType<substub>();
        msystem ms = ss.GetComponent<msystem>();
        // The spawned system takes the device name, not the file name, as its internalname.
        Assert.Equal("My Robot", ms.internalname);
        Host.RunFrames(5);
        GameObject wheel = ss.GetComponentInChildren<subbasicwheel>().gameObject;
        Assert.Equal("left", wheel.GetComponent<misubdevice>().subdevicename);

        // block programs: the parts' blocks; Python: the <dev>.<sub>.<fn> names
        Assert.Contains("pour front", ms.getblockdef());
        // Both part names appear in the block definitions that programs build on.
        Assert.Contains("left", ms.getblockdef());
        Assert.Contains("My Robot", ms.getpaldef());
        var mach = new PythonSharp.Machine();
        object[] a = { mach };
        // The private methods are invoked by reflection on a fresh Python machine: this one adds
        // the device's functions to it.
        typeof(substub).GetMethod("ip_addpfunctions", hidden).Invoke(ss, a);
        object[] k = { new ipython.keyword[0] };
        // The keyword array is written back into k[0], as with a ref parameter; each entry maps an
        // o name to an n name.
        typeof(substub).GetMethod("ip_getrkeywords", hidden).Invoke(ss, k);
        List<string> names = new List<string>();
        foreach (ipython.keyword kw in (ipython.keyword[])k[0])
            names.Add(kw.o + " -> " + kw.n);
        // The device name "My Robot" appears as myrobot in both forms, with dots in o and
        // underscores in n.
        Assert.Contains("myrobot.front.distancesensor -> myrobot_front_distancesensor", names);
        Assert.Contains("myrobot.left.setpower -> myrobot_left_setpower", names);
        typeof(substub).GetMethod("ip_importloaded", hidden).Invoke(ss, new object[] { 0 });
        var setpower = (PythonSharp.Language.IFunction)mach.environment.GetValue("myrobot_left_setpower");
        // The function registered under myrobot_left_setpower is called with one argument, 50.
        setpower.Apply("myrobot_left_setpower", null, null, new List<object> { 50 }, null);
        // The wheel's private gm field holds the power set through Python.
        Assert.Equal(50, (int)typeof(subbasicwheel).GetField("gm", hidden).GetValue(wheel.GetComponent<subbasicwheel>()));

        // manual and automatic modes from the device's panel
        app.settle();
        app.select(ss.gameObject);
        app.run("click setiostab");
        // The panel's images toggle the mode: clicking the auto image turns manual on, and
        // clicking the manual image turns it off.
        app.run("click \"" + app.path(ss.autoimage) + "\"");
        Assert.True(ss.manual);
        Assert.True(ss.manualimage.activeSelf);
        app.run("click \"" + app.path(ss.manualimage) + "\"");
        Assert.False(ss.manual);
        Assert.True(ss.autoimage.activeSelf);
    }

    // A saved member's value, by lands' rule: a property of that name (any case), else a field; meshes and materials by content
    static object member(Component c, string name)
    {
        var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase;
        // The name entry is read from the GameObject; otherwise a property of that name is used
        // when one exists, and a field when it does not.
        object v = name == "name" ? c.gameObject.name : c.GetType().GetProperty(name, flags) != null ? c.GetType().GetProperty(name, flags).GetValue(c) : c.GetType().GetField(name, flags).GetValue(c);
        // The loaded part holds its own mesh, so meshes are compared by their vertices and
        // triangles written out as text.
        if (v is Mesh m)
            return string.Join(",", m.vertices) + "|" + string.Join(",", m.triangles);
        // Material arrays are compared by their colours in order.
        if (v is Material[] ms)
            return string.Join(",", System.Array.ConvertAll(ms, x => x.color.ToString()));
        return v;
    }

    [Fact]
    public void a_device_round_trips_through_lands_format_with_every_saved_member()
    {
        GameObject b = body();
        b.GetComponent<midevice>().devicename = "Rover";
        b.GetComponent<midevice>().catname = "cars";
        b.transform.localScale = new Vector3(2, 0.5f, 3);
        b.GetComponent<Rigidbody>().mass = 4.5f;
        b.GetComponent<Rigidbody>().isKinematic = true;
        GameObject w = add(b, "basicwheel");
        w.transform.localPosition = new Vector3(1, -0.5f, 2);
        w.transform.localRotation = Quaternion.Euler(0, 0, 90);
        w.GetComponent<misubdevice>().subdevicename = "left";
        subbasicwheel wheel = w.GetComponent<subbasicwheel>();
        wheel.usemotor = true;
        wheel.maxspeed = 123;
        wheel.maxtorque = 7;
        w.GetComponent<msubsystem>().refresh();
        GameObject s = add(b, "basicrotation");
        subbasicrotation servo = s.GetComponent<subbasicrotation>();
        servo.usespring = true;
        servo.spring = 33;
        servo.damper = 2;
        servo.targetposition = -30;
        s.GetComponent<msubsystem>().refresh();
        GameObject led = add(b, "ledonecolor");
        led.GetComponent<subledonecolor>().ledcolor = new Color32(10, 200, 30, 255);
        led.GetComponent<msubsystem>().visibility = false;
        led.GetComponent<Renderer>().materials[0].color = Color.blue;
        foreach (string p in new[] { "sensordistance", "sensorline", "sensorcolor", "sensorproximity", "basicsphere", "geometrycustom" })
            add(b, p);
        Host.RunFrames(3);

        // The body and its children are written to bytes and read back as new objects, while the
        // originals stay in the scene for comparison.
        byte[] bytes = lands.objectstobytes(new List<GameObject> { b });
        Assert.NotNull(bytes);
        List<GameObject> back = lands.bytestoobjects(bytes, null);
        Host.RunFrames(3);
        // The two hierarchies are walked in the same order, so index i pairs a part with its copy.
        msubsystem[] a = b.GetComponentsInChildren<msubsystem>(), c = back[0].GetComponentsInChildren<msubsystem>();
        Assert.Equal(a.Length, c.Length);
        // lands' private static list of saved members; each entry carries a type and a fieldname,
        // which are read by reflection.
        var saved = (System.Array)typeof(lands).GetField("fieldstobesaved", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        int compared = 0;
        for (int i = 0; i < a.Length; i++)
        {
            Assert.Equal(a[i].internalname, c[i].internalname);
            System.Type[] types = a[i].GetComponent<landsdef>().componentstobesaved;
            foreach (object f in saved)
            {
                System.Type t = (System.Type)f.GetType().GetField("type").GetValue(f);
                string name = (string)f.GetType().GetField("fieldname").GetValue(f);
                // Members listed under GameObject are read from the transform.
                Component x = t == typeof(GameObject) ? a[i].transform : a[i].GetComponent(t), y = t == typeof(GameObject) ? c[i].transform : c[i].GetComponent(t);
                // A member is skipped when its component is missing from the original, or when
                // that part's landsdef does not list the type as saved.
                if (x == null || t != typeof(GameObject) && System.Array.IndexOf(types, t) < 0)
                    continue;
                Assert.NotNull(y);
                object want = member(x, name), got = member(y, name);
                if (name == "name")
                    Assert.StartsWith(((string)want).Replace("(Clone)", ""), ((string)got).Replace("(Clone)", ""));
                else
                    Assert.True(Equals(want, got), a[i].internalname + "." + t.Name + "." + name + ": " + want + " != " + got);
                // A count of 40 or fewer comparisons would mean most of the saved list was
                // skipped, and the test would prove little.
                compared++;
            }
        }
        Assert.True(compared > 40, "members compared " + compared);
        foreach (msubsystem m in c)
            m.initialize(); // the parts read their settings back from their joints, as after a load
        // After initialize, the wheel's motor flag, speed 123 and torque 7 come back from its
        // joint.
        Assert.Equal((true, 123f, 7f), (back[0].GetComponentInChildren<subbasicwheel>().usemotor, back[0].GetComponentInChildren<subbasicwheel>().maxspeed, back[0].GetComponentInChildren<subbasicwheel>().maxtorque));
        // The servo's target of -30 also comes back from its joint.
        Assert.Equal(-30, back[0].GetComponentInChildren<subbasicrotation>().targetposition);
    }
}
