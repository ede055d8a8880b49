/*
 * Holds one mesh's per-vertex data in editable lists so it can be split, remapped and rebuilt
 * during a merge. ExtractSubMeshesFromLinkedMesh turns the linked Unity mesh into one MeshData per
 * material slot, each with its own compacted vertex set. ApplyScaledUVs and the skinning helpers
 * then adjust or export that data, and GenerateMesh writes it back into a new single-submesh Mesh.
 * GetOutOfBounds and IsOutOfBounds inspect the UV lists across every channel. Objects made by the
 * constructors start with null lists, so extraction has to run before any method that reads
 * vertices, uvs or boneWeights.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit
{
    public class MeshData
    {
        public Transform linkedTransform;
        /// <summary>
        /// Shared by every MeshData extracted from the same source; GenerateMesh reads bindposes
        /// from it.
        /// </summary>
        public Mesh linkedMesh;
        /// <summary>
        /// Filled only by ExtractSubMeshesFromLinkedMesh, from the material slot with the same
        /// index as the submesh.
        /// </summary>
        public Material linkedMaterial;
        public Renderer linkedRenderer;

        /// <summary>
        /// This name is used to generate new meshes and set as mesh name.
        /// So every different mesh that is going to be generated this name is used.
        /// </summary>
        public string newName;

        /// <summary>
        /// Data that is extracted from the original mesh and can be modified.
        /// </summary>
        public List<Vector3> vertices;
        public List<Vector3> normals;
        public List<Vector4> tangents;
        public List<Color32> colors;
        public List<BoneWeight> boneWeights;

        /// <summary>
        /// This is a list of list because of UV channels.
        /// The first index of the "uvs" list represent the UV channel. (0 = UV1, 1 = UV2,...)
        /// And the second index represents the list of UVs. (like is used in Unity meshes).
        /// 
        /// This allow us to modify UV1, UV2, .., UVn
        /// </summary>
        public List<List<Vector2>> uvs;

        /// <summary>
        /// Triangles list data that we are using to re-write the mesh triangles (the original).
        /// </summary>
        public List<int> triangles;

        /// <summary>
        /// Compacted vertex count set during extraction; AddSkinnedBoneToMesh appends this many
        /// bone weights.
        /// </summary>
        public int vertexCount;

        //Data passed from outside that is use to re-map UVs or attributes.
        public Rect uvRect;
        /// <summary>
        /// Read by ApplyScaledUVs only when hasOutOfBoundsUvs is true.
        /// </summary>
        public Vector2 outOfBoundsUvsMin;
        public Vector2 outOfBoundsUvsMax;
        //End of data passed from outside.

        /// <summary>
        /// If the mesh has submeshes.
        /// If is a submesh, then we may remove the submesh when we are done.
        /// </summary>
        public bool hasSubMeshes = false;
        public bool hasOutOfBoundsUvs = false;
        public IndexFormat indexFormat;

        public MeshData()
        {

        }

        /// <summary>
        /// Only stores references; the data lists stay null until ExtractSubMeshFromLinkedMesh
        /// builds a new MeshData from this one.
        /// </summary>
        public MeshData(Mesh meshToCopy, Transform transform, Renderer renderer)
        {
            linkedMesh = meshToCopy;
            linkedTransform = transform;
            linkedRenderer = renderer;
        }

        /// <summary>
        /// Walks slots up to the smaller of subMeshCount and materials.Length, so surplus submeshes
        /// or materials are ignored. Slots with a null material are skipped, so the returned list
        /// can be shorter and its positions need not equal submesh indices.
        /// </summary>
        public List<MeshData> ExtractSubMeshesFromLinkedMesh(Material[] materials)
        {
            List<MeshData> list = new List<MeshData>(linkedMesh.subMeshCount);
            for (int submeshIdx = 0; submeshIdx < linkedMesh.subMeshCount && submeshIdx < materials.Length; submeshIdx++)
            {
                if (materials[submeshIdx] == null)
                    continue;

                MeshData subMesh = ExtractSubMeshFromLinkedMesh(submeshIdx);
                subMesh.linkedMaterial = materials[submeshIdx];
                list.Add(subMesh);
            }
            return list;
        }

        /// <summary>
        /// Copies a source vertex the first time its index appears in the submesh's triangles,
        /// gives it the next new index, and rewrites every triangle index. For example, indices
        /// [5,7,9,7,9,12] yield vertices 5,7,9,12 as 0,1,2,3 and triangles [0,1,2,1,2,3];
        /// unreferenced vertices are left out.
        /// </summary>
        public MeshData ExtractSubMeshFromLinkedMesh(int subMeshIndex)   //This data needs to be inside memory "unity style" during this process.
        {
            //Copy of original data in memory.
            Vector3[] linkedMeshVertices = linkedMesh.vertices;
            Vector3[] linkedMeshNormals = linkedMesh.normals;
            Vector4[] linkedMeshTangents = linkedMesh.tangents;
            Color32[] linkedMeshColors = linkedMesh.colors32;
            BoneWeight[] linkedMeshBoneWeights = linkedMesh.boneWeights;
            List<List<Vector2>> linkedMeshUvs = MeshFunctions.GetAllUVs(linkedMesh);

            //We use the submesh triangles to build the new mesh data.
            int[] allTriangles = linkedMesh.GetTriangles(subMeshIndex);

            List<int> newTriangles = new List<int>(allTriangles.Length);
            // The triangle count only sets a starting capacity; the lists grow if the submesh uses
            // more distinct vertices.
            List<Vector3> newVertices = new List<Vector3>(allTriangles.Length / 3);
            List<Vector3> newNormals = new List<Vector3>(allTriangles.Length / 3);
            List<Vector4> newTangents = new List<Vector4>(allTriangles.Length / 3);
            List<Color32> newColors = new List<Color32>(linkedMeshColors.Length == 0 ? 0 : allTriangles.Length / 3);
            List<BoneWeight> newBoneWeights = new List<BoneWeight>(allTriangles.Length / 3);
            List<List<Vector2>> newUVs = new List<List<Vector2>>(linkedMeshUvs.Count);
            for (int i = 0; i < linkedMeshUvs.Count; i++)
            {
                newUVs.Add(new List<Vector2>(linkedMeshUvs[i].Count > 0 ? allTriangles.Length / 3 : 0));
            }

            //Al triangles over the one original mesh.
            Dictionary<int, int> oldNewTrianglesDict = new Dictionary<int, int>();
            int newTrianglesCounter = 0;
            int allTrianglesCount = allTriangles.Length;
            for (int i = 0; i < allTrianglesCount; i++)
            {
                int oldTriangle = allTriangles[i];
                if (!oldNewTrianglesDict.ContainsKey(oldTriangle))
                {
                    oldNewTrianglesDict.Add(oldTriangle, newTrianglesCounter);

                    newVertices.Add(linkedMeshVertices[oldTriangle]);
                    // Optional attributes are copied only when the source has them, so each list
                    // is either empty or as long as newVertices.
                    if (linkedMeshNormals.Length != 0)
                        newNormals.Add(linkedMeshNormals[oldTriangle]);
                    if (linkedMeshTangents.Length != 0)
                        newTangents.Add(linkedMeshTangents[oldTriangle]);
                    if (linkedMeshBoneWeights.Length != 0)
                        newBoneWeights.Add(linkedMeshBoneWeights[oldTriangle]);
                    if (linkedMeshColors.Length != 0)
                        newColors.Add(linkedMeshColors[oldTriangle]);

                    for (int uvChannelIdx = 0; uvChannelIdx < newUVs.Count; uvChannelIdx++)
                    {
                        // A channel without source data still gets a zero UV per vertex, so every
                        // channel in newUVs ends up as long as newVertices.
                        if (linkedMeshUvs[uvChannelIdx].Count > 0)
                        {
                            newUVs[uvChannelIdx].Add(linkedMeshUvs[uvChannelIdx][oldTriangle]);
                        }
                        else
                        {
                            newUVs[uvChannelIdx].Add(new Vector2());
                        }
                    }

                    newTrianglesCounter++;
                }
                // Runs for every index, including repeats, so newTriangles keeps the source length
                // and order.
                newTriangles.Add(oldNewTrianglesDict[oldTriangle]);
            }

            MeshData newMeshData = new MeshData()
            {
                hasSubMeshes = true,
                linkedTransform = linkedTransform,
                linkedMesh = linkedMesh,
                linkedRenderer = linkedRenderer,
                newName = $"{linkedMesh.name}_{subMeshIndex}",
                vertices = newVertices,
                colors = newColors,
                normals = newNormals,
                tangents = newTangents,
                boneWeights = newBoneWeights,
                uvs = newUVs,
                triangles = newTriangles,
                vertexCount = newVertices.Count,
                indexFormat = newVertices.Count > 65535 ? IndexFormat.UInt32 : IndexFormat.UInt16
            };

            return newMeshData;
        }

        /// <summary>
        /// Writes the stored lists into a new Mesh; boneWeights and linkedMesh must be non-null for
        /// ToArray and the bindposes read.
        /// </summary>
        public Mesh GenerateMesh()
        {
            Mesh mesh = new Mesh();

            mesh.name = newName;
            // Set before SetTriangles so that, with UInt32, indices beyond the 16-bit range can be
            // stored.
            mesh.indexFormat = indexFormat;
            mesh.SetVertices(vertices);
            mesh.SetColors(colors);
            mesh.SetNormals(normals);
            mesh.SetTangents(tangents);
            mesh.boneWeights = boneWeights.ToArray();
            mesh.bindposes = linkedMesh.bindposes;
            MeshFunctions.SetAllUVs(mesh, uvs);
            // All triangles go into submesh 0, so the result has a single submesh.
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateBounds();

            return mesh;
        }

        /// <summary>
        /// Reads x,y as scale and z,w as offset: (0.5, 0.25, 0.5, 0) becomes a rect at (0.5, 0)
        /// sized 0.5 by 0.25.
        /// </summary>
        public Mesh GenerateMesh(Vector4 uv2NoOverlapOffsetScale)
        {
            return GenerateMesh(new Rect(uv2NoOverlapOffsetScale.z, uv2NoOverlapOffsetScale.w, uv2NoOverlapOffsetScale.x, uv2NoOverlapOffsetScale.y));
        }

        /// <summary>
        /// Generates the mesh, then replaces its uv2 with uvs[1] scaled by the rect size and
        /// shifted by its minimum corner; uvs[1] itself is not changed and must exist. With rect
        /// (0.5, 0, 0.5, 0.25), a UV2 of (0.5, 0.5) becomes (0.75, 0.125).
        /// </summary>
        public Mesh GenerateMesh(Rect uv2NoOverlapOffsetScale)
        {
            Mesh newMesh = GenerateMesh();

            float xMin = uv2NoOverlapOffsetScale.xMin;
            float yMin = uv2NoOverlapOffsetScale.yMin;
            float xMultiplier = uv2NoOverlapOffsetScale.size.x;
            float yMultiplier = uv2NoOverlapOffsetScale.size.y;

            List<Vector2> uv2 = uvs[1];
            if (uv2 != null && uv2.Count > 0)
            {
                Vector2[] newUV2 = new Vector2[uv2.Count];
                for (int i = 0; i < uv2.Count; i++)
                {
                    newUV2[i].x = (uv2[i].x * xMultiplier) + xMin;
                    newUV2[i].y = (uv2[i].y * yMultiplier) + yMin;
                }
                newMesh.uv2 = newUV2;
            }

            return newMesh;
        }


        /// <summary>
        /// Appends a copy of each bone weight with all four indices shifted by offset into a
        /// combined bone array, e.g. offset 10 turns bone 2 into 12. Because BoneWeight is a
        /// struct, this object's own list is unchanged.
        /// </summary>
        public void ApplySkinnedChange(int offset, List<BoneWeight> skinnedBoneWeights)
        {
            for (int i = 0; i < boneWeights.Count; i++)
            {
                BoneWeight bw = boneWeights[i];
                bw.boneIndex0 += offset;
                bw.boneIndex1 += offset;
                bw.boneIndex2 += offset;
                bw.boneIndex3 += offset;
                skinnedBoneWeights.Add(bw);
            }
        }

        /// <summary>
        /// For meshes without their own skinning: appends vertexCount weights, each binding its
        /// vertex fully to the bone at offset (weight0 1, others 0).
        /// </summary>
        public void AddSkinnedBoneToMesh(int offset, List<BoneWeight> skinnedBoneWeights)
        {
            for (int i = 0; i < vertexCount; i++)
            {
                BoneWeight bw = new BoneWeight();
                bw.boneIndex0 = offset;
                bw.boneIndex1 = offset;
                bw.boneIndex2 = offset;
                bw.boneIndex3 = offset;
                bw.weight0 = 1f;
                skinnedBoneWeights.Add(bw);
            }
        }

        /// <summary>
        /// Packs the UV bounds over all channels as (xMin, yMin, xMax, yMax), widened to contain
        /// 0..1, and returns true if any side extends past that range. For example, x from -0.5 to
        /// 2 gives (-0.5, 0, 2, 1) and true; no UVs at all gives (0, 0, 1, 1) and false.
        /// </summary>
        public bool GetOutOfBounds(out Vector4 offsetAndScale)
        {
            float xMin = float.MaxValue;
            float yMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMax = float.MinValue;

            foreach (var uvList in uvs)
            {
                Vector2 vector;
                for (int i = 0, c = uvList.Count; i < c; ++i)
                {
                    vector = uvList[i];
                    if (vector.x < xMin) xMin = vector.x;
                    if (vector.y < yMin) yMin = vector.y;

                    if (vector.x > xMax) xMax = vector.x;
                    if (vector.y > yMax) yMax = vector.y;
                }
            }

            xMin = Mathf.Min(xMin, 0);
            yMin = Mathf.Min(yMin, 0);

            xMax = Mathf.Max(xMax, 1);
            yMax = Mathf.Max(yMax, 1);

            offsetAndScale = new Vector4(xMin, yMin, xMax, yMax);
            return xMin < 0 || xMax > 1 || yMin < 0 || yMax > 1;
        }

        /// <summary>
        /// Values exactly 0 or 1 count as inside.
        /// </summary>
        public bool IsOutOfBounds()
        {
            Vector2 vector;
            foreach (var uvList in uvs)
            {
                for (int i = 0, c = uvList.Count; i < c; ++i)
                {
                    vector = uvList[i];
                    if (vector.x < 0 || vector.x > 1 || vector.y < 0 || vector.y > 1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When hasOutOfBoundsUvs is set, a first pass subtracts outOfBoundsUvsMin and divides both
        /// axes by the larger extent, which fits the longer axis into 0..1 and keeps the aspect
        /// ratio. The second pass scales by the rect size and adds its minimum corner. With min
        /// (-1, 0), max (2, 1) and rect (0.5, 0.5, 0.5, 0.5), UV (2, 1) becomes (1, 0.333) and then
        /// (1, 0.667). The extent is used as a divisor, so it must be nonzero.
        /// </summary>
        public void ApplyScaledUVs(Rect rect, bool applyToUV2)
        {
            float xOffset = rect.xMin;
            float yOffset = rect.yMin;
            float xMultiplier = rect.size.x;    //x2 - x1
            float yMultiplier = rect.size.y;    //y2 - y1

            List<Vector2> uvCurrent;
            if (hasOutOfBoundsUvs)
            {
                float innerScale = 1;
                Vector2 maxBounds = outOfBoundsUvsMax - outOfBoundsUvsMin;

                if (maxBounds.x > maxBounds.y)
                    innerScale = maxBounds.x;
                else
                    innerScale = maxBounds.y;

                for (int i = 0; i < uvs.Count; i++)
                {
                    // With applyToUV2 set, channel 1 is left untouched in both passes.
                    if (i == 1 && applyToUV2)
                        continue;

                    uvCurrent = uvs[i];
                    // Null or empty channels are skipped.
                    if (uvCurrent == null || uvCurrent.Count == 0)
                        continue;

                    for (int j = 0; j < uvCurrent.Count; j++)
                    {
                        uvCurrent[j] = new Vector2((uvCurrent[j].x - outOfBoundsUvsMin.x) / innerScale, (uvCurrent[j].y - outOfBoundsUvsMin.y) / innerScale);
                    }
                }
            }

            for (int i = 0; i < uvs.Count; i++)
            {
                if (i == 1 && applyToUV2)
                    continue;

                uvCurrent = uvs[i];
                if (uvCurrent == null || uvCurrent.Count == 0)
                    continue;

                for (int j = 0; j < uvCurrent.Count; j++)
                {
                    uvCurrent[j] = new Vector2((uvCurrent[j].x * xMultiplier) + xOffset, (uvCurrent[j].y * yMultiplier) + yOffset);
                }
            }
        }
    }
}
