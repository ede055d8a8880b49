/*
 * Exercises the merger end to end: each test builds a Merger with the example's helpers, puts
 * source objects under its raw collection, then either calls GenerateFinalObject or lets one frame
 * run the start-up options, and inspects what appears under the combined collection: meshes,
 * LODGroups, grid cells, atlas UVs, a skinned renderer and colliders. The constructor runs before
 * every test and resets shared state: it registers the global options asset and clears the static
 * ErrorMessage, so a message left by one test can't satisfy another test's check.
 */
using System.Linq;
using AdvancedMergerToolkit;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

// AdvancedMergerToolkit, tested with the example's helpers (src/start/mergerexample.cs)
public class mergertests
{
    /// <summary>
    /// Created once and shared by all tests; results are matched to a material by comparing
    /// sharedMaterial references, not names.
    /// </summary>
    static readonly Material red = mergerexample.material("red", Color.red), green = mergerexample.material("green", Color.green);

    public mergertests()
    {
        MergerGlobalOptionsAsset.Register();
        Merger.ErrorMessage = "";
    }

    /// <summary>
    /// Passing true also returns inactive children, so merged objects are counted even where a
    /// parent is disabled.
    /// </summary>
    static MeshFilter[] merged(Merger m) => m.combined.GetComponentsInChildren<MeshFilter>(true);

    [Fact]
    public void merge_gives_one_object_per_material_in_the_mergers_space()
    {
        Merger m = mergerexample.newmerger("merge");
        m.transform.position = new Vector3(10, 0, 0);
        // Object a carries both materials; the assertions below expect half of its box under each,
        // that is 12 vertices and 6 triangles per material.
        mergerexample.addobject(m, "a", new Vector3(1, 0, 0), mergerexample.box(1, true), red, green);
        mergerexample.addobject(m, "b", new Vector3(-1, 0, 0), mergerexample.box(1, false), red);
        m.GenerateFinalObject(false);

        MeshFilter[] meshes = merged(m);
        Assert.Equal(2, meshes.Length);
        Mesh r = meshes.Single(f => f.GetComponent<Renderer>().sharedMaterial == red).sharedMesh;
        Mesh g = meshes.Single(f => f.GetComponent<Renderer>().sharedMaterial == green).sharedMesh;
        // Red collects a's red half plus all of b: 12 + 24 = 36 vertices and 6 + 12 = 18
        // triangles, in a single submesh.
        Assert.Equal((36, 18, 1), (r.vertexCount, r.triangles.Length / 3, r.subMeshCount));
        Assert.Equal((12, 6), (g.vertexCount, g.triangles.Length / 3));
        // b's unit box sits at -1, so its edge is at -1 - 0.5 = -1.5, and a's edge at 1 + 0.5 =
        // 1.5; the merger's x of 10 is absent, so vertices are in the merger's local space.
        Assert.Equal(-1.5f, r.bounds.min.x, 3);
        Assert.Equal(1.5f, r.bounds.max.x, 3);
        Assert.True(m.combined.gameObject.activeSelf && !m.raw.gameObject.activeSelf);

        // past 65535 vertices the objects go into separate meshes (32-bit indices, as the code says)
        Merger big = mergerexample.newmerger("big");
        Mesh mesh = new Mesh();
        // 40000 vertices each: one object fits below 65535, but two would make 80000, so they
        // can't share a mesh.
        mesh.vertices = Enumerable.Range(0, 40000).Select(i => new Vector3(i % 200, i / 200, i % 7)).ToArray();
        // 40002 indices make 13334 triangles; the modulo wraps the last two indices back to
        // vertices 0 and 1.
        mesh.triangles = Enumerable.Range(0, 40002).Select(i => i % 40000).ToArray();
        mergerexample.addobject(big, "a", Vector3.zero, mesh, red);
        mergerexample.addobject(big, "b", Vector3.one, mesh, red);
        big.GenerateFinalObject(false);
        // Each output keeps exactly one object's 40000 vertices and uses 32-bit indices.
        Assert.All(merged(big), f => Assert.Equal((40000, IndexFormat.UInt32), (f.sharedMesh.vertexCount, f.sharedMesh.indexFormat)));
        Assert.Equal(2, merged(big).Length);
    }

    [Fact]
    public void lods_go_into_a_lodgroup_with_their_statistics()
    {
        Merger m = mergerexample.newmerger("lods");
        mergerexample.addobject(m, "big", new Vector3(-2, 0, 0), mergerexample.box(2, false), red);
        mergerexample.addobject(m, "small", new Vector3(2, 0, 0), mergerexample.box(0.5f, false), red);
        mergerexample.addobject(m, "middle", new Vector3(0, 0, 2), mergerexample.box(1, false), green);
        GameObject farobject = new GameObject("far");
        farobject.AddComponent<MeshFilter>().sharedMesh = mergerexample.box(3, false);
        farobject.AddComponent<MeshRenderer>().sharedMaterial = green;
        // A lodPercentage of 60 becomes a screenRelativeTransitionHeight of 0.6 in the LODGroup.
        m.lods[0].lodPercentage = 60;
        m.AddNewLOD().percentageOfMeshes = 50;
        // The third LOD uses a given object instead of reduced meshes; farobject is not under raw.
        MergerLOD far = m.AddNewLOD();
        far.lodType = EMergerLodType.SpecificObject;
        far.so_SpecificLodObject = farobject;

        m.UpdateLODStats();
        // All three boxes of 24 vertices and 12 faces: 3 × 24 = 72 vertices and 3 × 12 = 36 faces.
        Assert.Equal((3, 72, 36), (m.lods[0].numberObjects, m.lods[0].numberVerticesInLod, m.lods[0].numberFacesInLod));
        // Keeping 50% of three objects leaves one box of 24 vertices.
        Assert.Equal((1, 24), (m.lods[1].numberObjects, m.lods[1].numberVerticesInLod));

        m.GenerateFinalObject(false);
        // The LODGroup sits on the first child of the combined collection.
        LOD[] lods = m.combined.GetChild(0).GetComponent<LODGroup>().GetLODs();
        Assert.Equal(3, lods.Length);
        Assert.Equal(0.6f, lods[0].screenRelativeTransitionHeight, 3);
        // One renderer per material, red and green.
        Assert.Equal(2, lods[0].renderers.Length);
        Assert.Equal(24, lods[1].renderers.Single().GetComponent<MeshFilter>().sharedMesh.vertexCount);
        // The specific object is cloned in, hence Unity's "(Clone)" suffix on its name.
        Assert.Equal("far(Clone)", lods[2].renderers.Single().name);
    }

    [Fact]
    public void grid_splits_the_objects_into_cells_merged_apart()
    {
        Merger m = mergerexample.newmerger("grid");
        // Divisions mode with 2 divisions along x: the objects at -5 and -4 share one cell, and
        // the one at 5 takes the other.
        m.mergerGrid.gridType = EGridType.Divisions;
        m.mergerGrid.gridDivisionsX = 2;
        mergerexample.addobject(m, "left", new Vector3(-5, 0, 0), mergerexample.box(1, false), red);
        mergerexample.addobject(m, "left2", new Vector3(-4, 0, 0), mergerexample.box(1, false), green);
        mergerexample.addobject(m, "right", new Vector3(5, 0, 0), mergerexample.box(1, false), red);
        m.GenerateFinalObject(false);

        Transform main = m.combined.GetChild(0);
        Assert.Equal(2, main.childCount);
        // The left cell holds a red and a green object, so it produces two merged meshes.
        Assert.Equal(2, main.GetChild(0).GetComponentsInChildren<MeshFilter>().Length);
        // The right box's minimum is 5 - 0.5 = 4.5, so cell meshes stay in the merger's space
        // rather than the cell's.
        Assert.Equal(4.5f, main.GetChild(1).GetComponentInChildren<MeshFilter>().sharedMesh.bounds.min.x, 3);
    }

    [Fact]
    public void materials_merge_into_an_atlas_and_the_uvs_are_remapped()
    {
        Merger m = mergerexample.newmerger("atlas");
        // Giving LOD 0 an atlas material of size 256 merges all source materials into one texture.
        m.lods[0].mergerMaterial = mergerexample.atlas("atlas", 256);
        mergerexample.addobject(m, "a", new Vector3(-2, 0, 0), mergerexample.box(1, false), red);
        mergerexample.addobject(m, "b", new Vector3(2, 0, 0), mergerexample.box(1, false), green);
        m.GenerateFinalObject(false);

        // Both materials land in the atlas, so a single merged object remains.
        MeshFilter f = merged(m).Single();
        Assert.Equal("atlas", f.GetComponent<Renderer>().sharedMaterial.name);
        Assert.NotNull(f.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex"));
        Vector2[] uv = f.sharedMesh.uv;
        // The first 24 UVs belong to a's box and the remaining ones to b's, in the order they were
        // added.
        Rect a = bounds(uv.Take(24)), b = bounds(uv.Skip(24));
        // Each box is packed into part of the atlas, and the two regions don't overlap.
        Assert.True(a.width < 1 && b.width < 1 && !a.Overlaps(b));
        Assert.All(uv, p => Assert.True(p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1));
    }

    /// <summary>
    /// Axis-aligned rectangle enclosing a set of UVs.
    /// </summary>
    static Rect bounds(System.Collections.Generic.IEnumerable<Vector2> uv) =>
        Rect.MinMaxRect(uv.Min(p => p.x), uv.Min(p => p.y), uv.Max(p => p.x), uv.Max(p => p.y));

    [Fact]
    public void skinned_meshes_merge_onto_their_bones()
    {
        Merger m = mergerexample.newmerger("skinned");
        m.mergeSkinnedMeshes = true;
        // The merger's own transform is the skeleton the merged renderer binds to.
        m.skinnedTargetSkeletonTransform = m.transform;
        Mesh armmesh = mergerexample.box(2, false);
        // The 24 vertices alternate between bones 0 and 1, each with full weight.
        armmesh.boneWeights = Enumerable.Range(0, 24).Select(i => new BoneWeight { boneIndex0 = i % 2, weight0 = 1 }).ToArray();
        armmesh.bindposes = new[] { Matrix4x4.identity, Matrix4x4.identity };
        GameObject arm = new GameObject("arm");
        arm.transform.SetParent(m.raw, false);
        arm.AddComponent<MeshFilter>().sharedMesh = armmesh;
        SkinnedMeshRenderer armrenderer = arm.AddComponent<SkinnedMeshRenderer>();
        armrenderer.sharedMesh = armmesh;
        armrenderer.sharedMaterial = red;
        armrenderer.bones = new[] { new GameObject("b0").transform, new GameObject("b1").transform };
        // Head is a plain mesh, not a skinned one; the merge makes it a bone of its own.
        GameObject head = mergerexample.addobject(m, "head", Vector3.up, mergerexample.box(1, false), red);
        m.GenerateFinalObject(false);

        // The merged renderer is told apart from the source arm by its "mergerSM" name prefix.
        SkinnedMeshRenderer s = m.GetComponentsInChildren<SkinnedMeshRenderer>().Single(r => r.name.StartsWith("mergerSM"));
        // The arm's two bones come first, then the head's transform is appended as the third bone.
        Assert.Equal(new[] { armrenderer.bones[0], armrenderer.bones[1], head.transform }, s.bones);
        // 24 arm + 24 head vertices, each with a bone weight, and one bindpose per bone.
        Assert.Equal((48, 48, 3), (s.sharedMesh.vertexCount, s.sharedMesh.boneWeights.Length, s.sharedMesh.bindposes.Length));
        // Every head vertex, after the first 24, binds to bone index 2, which is the head's
        // transform.
        Assert.All(s.sharedMesh.boneWeights.Skip(24), w => Assert.Equal(2, w.boneIndex0));
        // The sources' renderers are switched off, so only the merged renderer draws them.
        Assert.True(s.enabled && !armrenderer.enabled && !head.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void colliders_the_toggle_and_raw_deletion_follow_the_options()
    {
        Merger m = mergerexample.newmerger("options");
        m.cc_unityColliders = true;
        // All three start-up options are on: merge, show the combined collection and delete the
        // raw one.
        m.autoMergeOnStart = m.autoShowCombinedCollectionOnStart = m.autoDeleteRawCollectionOnStart = true;
        mergerexample.addobject(m, "a", new Vector3(1, 0, 0), mergerexample.box(1, false), red).AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
        // One frame runs the merger's start, which applies the options above.
        Host.Frame();

        Assert.Equal(0, m.raw.childCount);
        Assert.True(m.combined.gameObject.activeSelf && !m.raw.gameObject.activeSelf);
        BoxCollider c = m.combined.GetComponentInChildren<BoxCollider>();
        // The copied collider keeps the source's size and sits at the source's position.
        Assert.Equal((new Vector3(2, 1, 1), new Vector3(1, 0, 0)), (c.size, c.transform.position));
        // Showing the originals again swaps the two collections back.
        m.SetOriginalObjectsEnabled(true);
        Assert.True(!m.combined.gameObject.activeSelf && m.raw.gameObject.activeSelf);
    }

    [Fact]
    public void an_invalid_setup_is_refused_with_its_error_message()
    {
        Merger m = mergerexample.newmerger("invalid");
        // Without a raw collection the setup fails validation.
        m.raw = null;
        m.autoMergeOnStart = true;
        // IsValid reports the failure through the static ErrorMessage.
        Assert.False(m.IsValid(false));
        Assert.Equal("Merger / Raw is not valid", Merger.ErrorMessage);
        // The auto-merge refuses the invalid setup and leaves the combined collection empty.
        m.DoAutoMergeOnStart();
        Assert.Equal(0, m.combined.childCount);
    }
}
