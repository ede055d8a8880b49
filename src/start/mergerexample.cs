/*
 * Builds a demo merge and prints what comes out. run registers the global options first, then
 * makes a Merger and puts three mesh objects under its raw transform. It gives the Merger a second
 * LOD whose material settings merge everything into one atlas, prints each LOD's counts, merges,
 * and prints the combined hierarchy. newmerger, addobject, material, box and atlas are separate
 * builders that can be reused, and print walks the result recursively.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedMergerToolkit;

// An example: the host's part for the AdvancedMergerToolkit (nothing else in the program calls it).
// A Merger with a few objects under its raw object, two LODs (the second merges the materials into an atlas),
// the merge, then what came out. The helpers also serve the tests.
public static class mergerexample
{
    public static void run()
    {
        MergerGlobalOptionsAsset.Register();
        Material red = material("red", Color.red), green = material("green", Color.green), blue = material("blue", Color.blue);

        Merger merger = newmerger("Merger example");
        // Each two-sub-mesh box gets two materials, one per sub-mesh in order; the single-sub-mesh
        // tile gets one.
        addobject(merger, "big box", new Vector3(-2, 0, 0), box(2, true), red, green);
        addobject(merger, "small box", new Vector3(2, 0, 0), box(0.5f, true), red, blue);
        addobject(merger, "tile", new Vector3(0, 0, 3), box(1, false), green);

        merger.lods[0].lodPercentage = 50;
        MergerLOD far = merger.AddNewLOD();
        far.percentageOfMeshes = 50;
        far.mergerMaterial = atlas("example atlas", 256);

        // Runs after every object is added, so the counts printed below include all three.
        merger.UpdateLODStats();
        foreach (MergerLOD lod in merger.lods)
            Host.Out.WriteLine($"LOD {lod.lodLevel}: {lod.numberObjects} object(s), {lod.numberVerticesInLod} vertices, {lod.numberFacesInLod} triangles");

        merger.GenerateFinalObject(false);
        // ErrorMessage is static, so it holds the outcome of the last merge by any Merger; an
        // empty string is read as success.
        Host.Out.WriteLine(Merger.ErrorMessage == "" ? "merged:" : "error: " + Merger.ErrorMessage);
        print(merger.combined, "  ");
    }

    public static Merger newmerger(string name)
    {
        Merger merger = new GameObject(name).AddComponent<Merger>();
        merger.Setup();
        // This LOD's MergerMaterial has no atlas settings, so run's lods list already holds this
        // LOD before it adds the atlas LOD.
        merger.AddNewLOD().mergerMaterial = new MergerMaterial();
        return merger;
    }

    public static GameObject addobject(Merger merger, string name, Vector3 position, Mesh mesh, params Material[] materials)
    {
        GameObject g = new GameObject(name);
        // With worldPositionStays false, the localPosition set next is measured from raw, not from
        // the world origin.
        g.transform.SetParent(merger.raw, false);
        g.transform.localPosition = position;
        g.AddComponent<MeshFilter>().sharedMesh = mesh;
        g.AddComponent<MeshRenderer>().sharedMaterials = materials;
        return g;
    }

    public static Material material(string name, Color color)
    {
        Material m = new Material(Shader.Find("Standard"));
        m.name = name;
        m.color = color;
        return m;
    }

    // A box of 24 vertices and 12 triangles; with twosubmeshes, its last three faces are a second sub-mesh.
    public static Mesh box(float size, bool twosubmeshes)
    {
        List<Vector3> v = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int>[] tris = { new List<int>(), new List<int>() };
        Vector3[] axes = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
        for (int f = 0; f < 6; f++)
        {
            // a is the face normal and b an in-plane axis that is never parallel to it (up for ±x,
            // forward for ±y, right for ±z). c = a×b is the other in-plane axis; for f=0, right×up
            // gives forward.
            Vector3 a = axes[f], b = f < 2 ? Vector3.up : f < 4 ? Vector3.forward : Vector3.right, c = Vector3.Cross(a, b);
            int s = v.Count;
            for (int k = 0; k < 4; k++)
            {
                // For k = 0..3, (x, y) runs (-1,-1), (1,-1), (1,1), (-1,1), which walks the quad's
                // corners in order.
                float x = k == 1 || k == 2 ? 1 : -1, y = k >= 2 ? 1 : -1;
                // With size 2, the corners land at ±1 on every axis.
                v.Add((a + b * x + c * y) * (size / 2));
                // Maps -1..1 onto 0..1, so each face gets the whole texture.
                uv.Add(new Vector2((x + 1) / 2, (y + 1) / 2));
            }
            // Two triangles per quad, (s,s+1,s+2) and (s,s+2,s+3). Faces 3 to 5 (down, forward,
            // back) go to sub-mesh 1 when twosubmeshes is set.
            tris[twosubmeshes && f >= 3 ? 1 : 0].AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
        }
        Mesh mesh = new Mesh();
        mesh.name = "box";
        mesh.SetVertices(v);
        mesh.SetUVs(0, uv);
        // The count is set before SetTriangles, because a sub-mesh index has to be below it; with
        // one sub-mesh, tris[1] stays empty and unused.
        mesh.subMeshCount = twosubmeshes ? 2 : 1;
        for (int i = 0; i < mesh.subMeshCount; i++) mesh.SetTriangles(tris[i], i);
        mesh.RecalculateNormals();
        return mesh;
    }

    // Material merger settings: one albedo atlas (_MainTex), colours from _Color.
    public static MergerMaterial atlas(string name, int size)
    {
        MergerMaterialTextureSettings albedo = ScriptableObject.CreateInstance<MergerMaterialTextureSettings>();
        albedo.targetName = "Albedo";
        albedo.properties = new List<string> { "_MainTex" };
        albedo.targetProperty = "_MainTex";
        albedo.textureSize = size;
        albedo.defaultTextureColor = Color.white;
        albedo.propertiesToApply = new List<MergerMaterialTextureProperty> { new MergerMaterialTextureProperty { propertyName = new List<string> { "_Color" }, propertyType = ETexturePropertyType.MultiplyByColor } };

        MergerMaterialSettings settings = ScriptableObject.CreateInstance<MergerMaterialSettings>();
        settings.targetName = name;
        settings.textures = new List<MergerMaterialTextureSettings> { albedo };
        settings.shader = Shader.Find("Standard");
        return new MergerMaterial { mergeMaterial = true, genericMaterial = settings };
    }

    static void print(Transform t, string indent)
    {
        string line = indent + t.name;
        Renderer r = t.GetComponent<Renderer>();
        MeshFilter f = t.GetComponent<MeshFilter>();
        // Takes the MeshFilter's mesh first, otherwise a SkinnedMeshRenderer's mesh, otherwise no
        // mesh line is printed.
        Mesh mesh = f != null ? f.sharedMesh : r is SkinnedMeshRenderer s ? s.sharedMesh : null;
        if (mesh != null)
            line += $": {mesh.vertexCount} vertices, {mesh.triangles.Length / 3} triangles, {mesh.subMeshCount} sub-mesh(es), {mesh.indexFormat}, material {r.sharedMaterial.name}";
        LODGroup g = t.GetComponent<LODGroup>();
        if (g != null)
        {
            LOD[] lods = g.GetLODs();
            // A transition height of 0.5 prints as 50%.
            for (int i = 0; i < lods.Length; i++) line += $" [LOD {i} down to {lods[i].screenRelativeTransitionHeight * 100}%: {lods[i].renderers.Length} renderer(s)]";
        }
        Host.Out.WriteLine(line);
        // Depth-first, and each level indents two more spaces.
        for (int i = 0; i < t.childCount; i++) print(t.GetChild(i), indent + "  ");
    }
}
