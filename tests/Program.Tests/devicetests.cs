using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 10: the device editor (scene 4, Premium) and custom devices in the scene editor
public class devicetests
{
    static talsarodeviceeditor ed => Object.FindObjectOfType<talsarodeviceeditor>();

    static void select(GameObject g)
    {
        RLD.RTObjectSelection.Get.SetSelectedObjects(g == null ? new List<GameObject>() : new List<GameObject> { g }, false);
        Host.RunFrames(3);
    }

    // The editor behind the licence check (Premium), a body from the library
    static GameObject body()
    {
        app.signedin("2");
        app.load(4);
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
        return talsarodeviceeditor.mdevices[talsarodeviceeditor.mdevices.Count - 1].o;
    }

    static readonly string[] all = { "basicwheel", "basicrotation", "ledrgb", "ledonecolor", "sensordistance", "sensorline", "sensorcolor", "sensorproximity", "basicsphere" };

    [Fact]
    public void job1_a_device_is_built_from_the_library_and_the_tree_shows_its_parts()
    {
        GameObject b = body();
        foreach (string p in all)
            Assert.Equal(b.transform, add(b, p).transform.parent);
        Assert.Equal(10, talsarodeviceeditor.mdevices.Count);
        for (int i = 1; i < 10; i++)
            Assert.Equal(0, talsarodeviceeditor.mdevices[i].parent);
        int items = 0;
        foreach (var s in ed.DeviceTree.data.series)
            items += s.dataList.Count;
        Assert.True(items >= 10, "tree items " + items);
    }

    // The inspector's editor for a property (by its French title), named so that the console reaches it
    static string prop(string title, string name)
    {
        foreach (uiprop u in Object.FindObjectsOfType<uiprop>())
            if (u.title.text == title)
            {
                u.gameObject.name = name;
                return "Canvas/inspect/scroll/viewport/content/" + name;
            }
        Assert.Fail("no property " + title);
        return null;
    }

    [Fact]
    public void job2_the_inspector_edits_a_parts_properties()
    {
        GameObject b = body();
        GameObject w = add(b, "basicwheel");
        GameObject s = add(b, "basicrotation");
        GameObject led = add(b, "ledonecolor");
        select(b);
        app.run("type " + prop("Position (m)", "pos") + "/x 1.5");
        app.run("type Canvas/inspect/scroll/viewport/content/pos/z -2");
        Assert.Equal(new Vector3(15, 0, -20), b.transform.localPosition); // metres typed, 1 unit = 10 cm
        app.run("type " + prop("Rotation (degrés)", "rot") + "/y 90");
        Assert.Equal(90, b.transform.localEulerAngles.y, 2);
        app.run("type " + prop("Masse (Kg)", "mass") + "/value 2.5");
        Assert.Equal(2.5f, b.GetComponent<Rigidbody>().mass);
        app.run("type " + prop("Nom", "name") + "/value Rover");
        Assert.Equal("Rover", b.GetComponent<midevice>().devicename);
        app.run("click " + prop("Visible", "visible") + "/value");
        Assert.False(b.GetComponent<msubsystem>().visibility);
        app.run("click Canvas/inspect/scroll/viewport/content/visible/value");
        Assert.True(b.GetComponent<msubsystem>().visibility);
        app.run("type " + prop("Echelle", "scale") + "/x 2");
        Assert.Equal(2, b.transform.localScale.x, 3);

        select(w);
        app.run("type " + prop("Vitesse maximale (degrés/s)", "speed") + "/value 120");
        Assert.Equal(120, w.GetComponent<subbasicwheel>().maxspeed);
        app.run("type " + prop("Nom", "name") + "/value left");
        Assert.Equal("left", w.GetComponent<misubdevice>().subdevicename);
        select(s);
        app.run("type " + prop("Angle", "angle") + "/value 45");
        Assert.Equal(45, s.GetComponent<subbasicrotation>().targetposition);
        select(led);
        app.run("click " + prop("Couleur", "color") + "/getcolor");
        app.run("type UI_ColorPicker/hex 00FF00");
        app.run("click UI_ColorPicker/ok");
        Color32 c = led.GetComponent<subledonecolor>().ledcolor;
        Assert.Equal((0, 255, 0), (c.r, c.g, c.b));
    }

    static string tempfile(string name) => Path.Combine(Path.GetTempPath(), "talsarodevice-" + System.Guid.NewGuid().ToString("N") + name);

    // A 100x100 PNG of one colour, and a GLB holding one triangle
    static string png(Color32 c)
    {
        Texture2D t = new Texture2D(100, 100);
        Color32[] px = new Color32[10000];
        for (int i = 0; i < px.Length; i++)
            px[i] = c;
        t.SetPixels32(px);
        t.Apply();
        string f = tempfile(".png");
        File.WriteAllBytes(f, t.EncodeToPNG());
        return f;
    }

    static string glb()
    {
        var model = SharpGLTF.Schema2.ModelRoot.CreateModel();
        byte[] v = new byte[36], ix = new byte[12];
        System.Buffer.BlockCopy(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }, 0, v, 0, 36);
        System.Buffer.BlockCopy(new int[] { 0, 1, 2 }, 0, ix, 0, 12);
        var pos = model.CreateAccessor();
        pos.SetVertexData(model.UseBufferView(v, 0, 36, 0, SharpGLTF.Schema2.BufferMode.ARRAY_BUFFER), 0, 3, SharpGLTF.Schema2.DimensionType.VEC3, SharpGLTF.Schema2.EncodingType.FLOAT, false);
        var ind = model.CreateAccessor();
        ind.SetIndexData(model.UseBufferView(ix, 0, 12, 0, SharpGLTF.Schema2.BufferMode.ELEMENT_ARRAY_BUFFER), 0, 3, SharpGLTF.Schema2.IndexEncodingType.UNSIGNED_INT);
        var mesh = model.CreateMesh("tri");
        var pr = mesh.CreatePrimitive();
        pr.SetVertexAccessor("POSITION", pos);
        pr.SetIndexAccessor(ind);
        model.UseScene("s").CreateNode("n").Mesh = mesh;
        string f = tempfile(".glb");
        model.SaveGLB(f);
        return f;
    }

    [Fact]
    public void job3_a_vignette_and_a_geometry_are_loaded_from_files()
    {
        GameObject b = body();
        select(b);
        app.run("click " + prop("Charger la vignette", "vignette") + "/onbutton2");
        app.run("type FileBrowser/filename " + png(new Color32(10, 20, 30, 255)));
        app.run("click FileBrowser/ok");
        Assert.NotNull(subbasicbody.vignette);
        Assert.Equal((100, 100), (subbasicbody.vignette.width, subbasicbody.vignette.height));
        Assert.Equal(new Color32(10, 20, 30, 255), subbasicbody.vignette.GetPixels32()[5]);
        Assert.NotNull(Object.FindObjectOfType<UnityEngine.UI.RawImage>().texture);

        GameObject g = add(b, "geometrycustom");
        int before = g.GetComponent<MeshFilter>().sharedMesh.vertexCount;
        select(g);
        app.run("click " + prop("Charger la géométrie", "geometry") + "/onbutton");
        app.run("type FileBrowser/filename " + glb());
        app.run("click FileBrowser/ok");
        Host.RunFrames(2);
        Assert.Equal(before + 3, g.GetComponent<MeshFilter>().sharedMesh.vertexCount);
    }
}
