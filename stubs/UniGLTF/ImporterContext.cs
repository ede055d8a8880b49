// Stand-in for UniGLTF's GLB import (gltfImporter.Load, ImporterContext), handing on to SharpGLTF.Core: the file's node tree
// becomes GameObjects, each glTF mesh a UnityEngine Mesh (one submesh and one Material per primitive, base colour only),
// with glTF's right-handed axes turned into Unity's (Z reversed, as UniGLTF does). Renderers stay hidden until ShowMeshes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpGLTF.Schema2;
using UnityEngine;
using N = System.Numerics;

namespace UniGLTF
{
    public static class gltfImporter
    {
        public static ImporterContext Load(string path)
        {
            var context = new ImporterContext();
            context.Load(path);
            return context;
        }
    }

    public class ImporterContext
    {
        public GameObject Root;
        public List<UnityEngine.Mesh> Meshes = new List<UnityEngine.Mesh>();
        public List<UnityEngine.Material> Materials = new List<UnityEngine.Material>();
        readonly List<Renderer> renderers = new List<Renderer>();
        readonly Dictionary<int, (UnityEngine.Mesh mesh, UnityEngine.Material[] materials)> built = new Dictionary<int, (UnityEngine.Mesh, UnityEngine.Material[])>();

        public void Load(string path)
        {
            var model = ModelRoot.Load(path);
            Root = new GameObject(Path.GetFileNameWithoutExtension(path));
            var scene = model.DefaultScene ?? model.LogicalScenes.FirstOrDefault();
            // The file's animations are not read in this stub, unlike UniGLTF, which imports them
            // as clips.
            if (scene != null) foreach (var node in scene.VisualChildren) AddNode(node, Root.transform);
        }

        public void ShowMeshes() { foreach (var r in renderers) r.enabled = true; }

        static Vector3 V(N.Vector3 v) => new Vector3(v.X, v.Y, -v.Z);

        void AddNode(Node node, Transform parent)
        {
            var go = new GameObject(string.IsNullOrEmpty(node.Name) ? "node" + node.LogicalIndex : node.Name);
            go.transform.SetParent(parent, false);
            N.Matrix4x4.Decompose(node.LocalMatrix, out var s, out var r, out var t);
            go.transform.localPosition = V(t);
            go.transform.localRotation = new Quaternion(-r.X, -r.Y, r.Z, r.W);
            go.transform.localScale = new Vector3(s.X, s.Y, s.Z);
            if (node.Mesh != null)
            {
                var (mesh, materials) = BuildMesh(node.Mesh);
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                // Every mesh gets a plain MeshRenderer here, with no skinning or blend shapes,
                // unlike UniGLTF, which builds a SkinnedMeshRenderer for skinned or morphed
                // meshes.
                var renderer = go.AddComponent<MeshRenderer>();
                renderer.materials = materials;
                renderer.enabled = false;
                renderers.Add(renderer);
            }
            foreach (var child in node.VisualChildren) AddNode(child, go.transform);
        }

        (UnityEngine.Mesh, UnityEngine.Material[]) BuildMesh(SharpGLTF.Schema2.Mesh source)
        {
            if (built.TryGetValue(source.LogicalIndex, out var done)) return done;
            var vertices = new List<Vector3>(); var normals = new List<Vector3>(); var uv = new List<Vector2>();
            var submeshes = new List<int[]>(); var materials = new List<UnityEngine.Material>();
            bool hasNormals = true;
            foreach (var prim in source.Primitives)
            {
                var positions = prim.GetVertexAccessor("POSITION")?.AsVector3Array();
                if (positions == null) continue;
                int start = vertices.Count;
                vertices.AddRange(positions.Select(V));
                var n = prim.GetVertexAccessor("NORMAL")?.AsVector3Array();
                if (n != null) normals.AddRange(n.Select(V)); else { hasNormals = false; normals.AddRange(Enumerable.Repeat(Vector3.zero, positions.Count)); }
                var tc = prim.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array();
                uv.AddRange(tc != null ? tc.Select(p => new Vector2(p.X, 1f - p.Y)) : Enumerable.Repeat(Vector2.zero, positions.Count));
                // Reversing Z mirrors the mesh, so each triangle's winding is reversed too.
                submeshes.Add(prim.GetTriangleIndices().SelectMany(f => new[] { start + f.A, start + f.C, start + f.B }).ToArray());
                var material = new UnityEngine.Material(Shader.Find("Standard")) { name = prim.Material?.Name ?? "material" };
                var c = prim.Material?.FindChannel("BaseColor")?.Color ?? N.Vector4.One;
                material.color = new Color(c.X, c.Y, c.Z, c.W);
                materials.Add(material);
            }
            var mesh = new UnityEngine.Mesh { name = source.Name ?? "mesh" + source.LogicalIndex };
            mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = uv.ToArray();
            mesh.subMeshCount = submeshes.Count;
            for (int i = 0; i < submeshes.Count; i++) mesh.SetTriangles(submeshes[i], i);
            if (!hasNormals) mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            Meshes.Add(mesh); Materials.AddRange(materials);
            return built[source.LogicalIndex] = (mesh, materials.ToArray());
        }
    }
}
