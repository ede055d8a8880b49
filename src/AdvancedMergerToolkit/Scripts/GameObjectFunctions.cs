/*
 * Walks a transform hierarchy breadth-first and picks out objects that carry a renderable mesh or
 * an LOD group. One variant also gathers their positions and a combined box, both in world space
 * and in the root's local space. Both walks use the same queue and hash-set scheme: when an LOD
 * group is visited, its level renderers are marked so they are not collected again. AddToBounds
 * grows the local box one transformed corner at a time. The size metrics read unscaled mesh bounds
 * through GetBoundsSize and apply lossyScale themselves, and the removal helpers delete components
 * across a hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;



namespace AdvancedMergerToolkit
{
    public static class GameObjectFunctions
    {
        /// <summary>
        /// The root itself is tested too, even if it is inactive. Only children whose own
        /// activeSelf is true are enqueued, so an inactive object hides its whole subtree.
        /// </summary>
        public static List<GameObject> GetAllChildGameObjectsWithMeshesOrLodGroups(this Transform transform)
        {
            List<GameObject> objectsList = new List<GameObject>();

            //pretend recursion
            Queue<Transform> childQueue = new Queue<Transform>(256);
            childQueue.Enqueue(transform);

            //record all renderers in the lod groups so we don't try to merge the lod group renderers twice
            HashSet<Transform> lodLevelTransforms = new HashSet<Transform>();

            while (childQueue.Count > 0)
            {
                //pull child from list
                Transform child = childQueue.Dequeue();

                //skip lod levels since we don't want to bake lod, lod will stay in the static mesh
                if (!lodLevelTransforms.Contains(child))
                {
                    //check if child has mesh
                    bool hasMesh = child.GetComponent<Renderer>() != null && child.GetComponent<MeshFilter>() && child.GetComponent<MeshFilter>().sharedMesh != null;

                    //check if child has lodgroup
                    LODGroup lodGroupComponent = child.GetComponent<LODGroup>();

                    //if child has mesh or lodgroup component, add to list
                    if (hasMesh || lodGroupComponent != null)
                    {
                        objectsList.Add(child.gameObject);
                    }

                    //if lod group, add all renderers to the lod level list so we don't add them to the merger
                    if (lodGroupComponent != null)
                    {
                        LOD[] lods = lodGroupComponent.GetLODs();

                        foreach (var lod in lods)
                        {
                            Renderer[] renderers = lod.renderers;
                            foreach (var renderer in renderers)
                            {
                                if (renderer != null)
                                {
                                    // A transform is only skipped if it is dequeued after its LOD
                                    // group has been visited, which holds for level renderers
                                    // placed below the group. Marked transforms are still
                                    // descended into, because the child loop sits outside the
                                    // skip.
                                    lodLevelTransforms.Add(renderer.transform);
                                }
                            }
                        }
                    }
                }

                //add sub items to queue
                for (int i = 0; i < child.childCount; i++)
                {
                    if (child.GetChild(i).gameObject.activeSelf)
                    {
                        childQueue.Enqueue(child.GetChild(i));
                    }
                }
            }

            return objectsList;
        }

        //calculate extents from child positions as well
        public static List<GameObject> GetAllChildGameObjectsWithMeshesOrLodGroups(
            this Transform transform, out List<Vector3> globalPositions, out List<Vector3> localPositions,
            out Vector3 minExtentsGlobal, out Vector3 maxExtentsGlobal, out Vector3 minExtentsLocal, out Vector3 maxExtentsLocal)
        {
            // Works like the overload above, but also records each collected object's world
            // position and its position in the root's local space. It grows two boxes: one in
            // root-local space from mesh bounds, and one in world space from renderer.bounds. LOD
            // level meshes are added to both boxes even though those objects are not returned. If
            // no mesh is found, both boxes keep their default zero size, and all four extents come
            // out as Vector3.zero.
            List<GameObject> objectsList = new List<GameObject>();
            globalPositions = new List<Vector3>();
            localPositions = new List<Vector3>();
            // Despite its name, this marks whether the two boxes have been seeded yet. Before
            // that, Encapsulate would also pull in the origin of the default Bounds.
            bool lastLodGroupIsSame = false;
            Bounds localBounds = new Bounds();
            Bounds globalBounds = new Bounds();

            //pretend recursion
            Queue<Transform> childQueue = new Queue<Transform>(256);
            childQueue.Enqueue(transform);

            //record all renderers in the lod groups so we don't try to merge the lod group renderers twice
            HashSet<Transform> lodLevelTransforms = new HashSet<Transform>();

            while (childQueue.Count > 0)
            {
                // pull child from list
                Transform child = childQueue.Dequeue();

                //skip lod levels (we don't want to bake lod, lod will stay in the static mesh)
                if (!lodLevelTransforms.Contains(child))
                {
                    //check if child has mesh
                    Renderer renderer = child.GetComponent<Renderer>();
                    MeshFilter meshFilter = child.GetComponent<MeshFilter>();
                    bool hasMesh = renderer != null && child.GetComponent<MeshFilter>() && child.GetComponent<MeshFilter>().sharedMesh != null;

                    //check if child has lodgroup
                    LODGroup lodGroupComponent = child.GetComponent<LODGroup>();

                    //if child has mesh or lodgroup component, add to list
                    if (hasMesh || lodGroupComponent != null)
                    {
                        objectsList.Add(child.gameObject);
                        Vector3 newGlobalPosition = child.position;
                        globalPositions.Add(newGlobalPosition);
                        // Positions are recorded for LOD-group objects even when they have no mesh
                        // of their own.
                        localPositions.Add(transform.InverseTransformPoint(newGlobalPosition));

                        //calculate bounds from mesh
                        if (hasMesh)
                        {
                            Bounds meshBounds = meshFilter.sharedMesh.bounds;

                            // Maps points from the child's mesh space into the root's local space:
                            // first to world, then into the root.
                            Matrix4x4 childToMerged = transform.worldToLocalMatrix * child.localToWorldMatrix;

                            if (lastLodGroupIsSame == true)
                            {
                                AddToBounds(ref localBounds, meshBounds, childToMerged);
                                globalBounds.Encapsulate(renderer.bounds);
                            }
                            else
                            {
                                // The first mesh seeds the local box from only its two transformed
                                // corners; later meshes go through AddToBounds, which uses all
                                // eight.
                                Vector3 min = childToMerged.MultiplyPoint(meshBounds.min);
                                Vector3 max = childToMerged.MultiplyPoint(meshBounds.max);
                                localBounds = new Bounds(min + (max - min) / 2, (max - min));
                                globalBounds = renderer.bounds;
                                lastLodGroupIsSame = true;
                            }
                        }
                    }

                    //if lod group, add all renderers to the lod level list so we don't add them to the merger
                    if (lodGroupComponent != null)
                    {
                        LOD[] lods = lodGroupComponent.GetLODs();

                        foreach (LOD lod in lods)
                        {
                            Renderer[] renderers = lod.renderers;
                            foreach (Renderer r in renderers)
                            {
                                if (r != null)
                                {
                                    //classify lod transform
                                    lodLevelTransforms.Add(r.transform);

                                    //get mesh
                                    MeshFilter lodMeshFilter = r.transform.transform.GetComponent<MeshFilter>();

                                    // Level renderers without a MeshFilter or mesh, such as
                                    // skinned ones, are still marked as skipped but add nothing to
                                    // either box.
                                    if (lodMeshFilter == null || lodMeshFilter.sharedMesh == null) continue;

                                    //add lod mesh to bounds
                                    Bounds meshBounds = lodMeshFilter.sharedMesh.bounds;

                                    Matrix4x4 childToMerged = transform.worldToLocalMatrix * r.transform.localToWorldMatrix;

                                    if (lastLodGroupIsSame == true)
                                    {
                                        AddToBounds(ref localBounds, meshBounds, childToMerged);
                                        globalBounds.Encapsulate(r.bounds);
                                    }
                                    else
                                    {
                                        Vector3 min = childToMerged.MultiplyPoint(meshBounds.min);
                                        Vector3 max = childToMerged.MultiplyPoint(meshBounds.max);
                                        localBounds = new Bounds(min + (max - min) / 2, (max - min));
                                        globalBounds = r.bounds;
                                        lastLodGroupIsSame = true;
                                    }
                                }
                            }
                        }
                    }
                }

                //add sub items to queue
                for (int i = 0; i < child.childCount; i++)
                {
                    // Inactive children are not enqueued, so their meshes and LOD levels add
                    // nothing to the lists or boxes.
                    if(child.GetChild(i).gameObject.activeSelf) childQueue.Enqueue(child.GetChild(i));
                }
            }

            minExtentsLocal = localBounds.min;
            maxExtentsLocal = localBounds.max;

            minExtentsGlobal = globalBounds.min;
            maxExtentsGlobal = globalBounds.max;

            return objectsList;
        }


        /// <summary>
        /// Transforms all eight corners of objBounds and encapsulates each, so a rotated box stays
        /// fully enclosed by the axis-aligned result. For example, turning min (0,0,0), max (2,1,1)
        /// by 90° about Y puts the corners in x 0..1 and z -2..0. toBounds must already be seeded,
        /// since Encapsulate only grows the box it starts from.
        /// </summary>
        public static void AddToBounds(ref Bounds toBounds, Bounds objBounds, Matrix4x4 matrixTransform)
        {
            //1,1,1
            Vector3 min = objBounds.min;
            Vector3 max = objBounds.max;
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(min.x, min.y, min.z)));

            //1,1,-1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(min.x, min.y, max.z)));

            //1,-1,1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(min.x, max.y, min.z)));

            //1,-1,-1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(min.x, max.y, max.z)));

            //-1,1,1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(max.x, min.y, min.z)));

            //-1,1,-1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(max.x, min.y, max.z)));

            //-1,-1,1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(max.x, max.y, min.z)));

            //-1,-1,-1
            toBounds.Encapsulate(matrixTransform.MultiplyPoint(new Vector3(max.x, max.y, max.z)));
        }

        /// <summary>
        /// Multiplies two separate magnitudes rather than scaling the size per axis. A size of
        /// (1,2,2) has magnitude 3, and a unit scale has magnitude √3, giving about 5.196.
        /// </summary>
        public static float GetSize_BoundsScale(this GameObject obj)
        {
            return GetBoundsSize(obj).magnitude * obj.transform.lossyScale.magnitude;
        }

        public static float GetSize_BoundsVolume(this GameObject obj)
        {
            Vector3 size = GetBoundsSize(obj);
            Vector3 scale = obj.transform.lossyScale;

            // Abs keeps mirrored objects positive: a size of (2,1,1) with scale (1,-1,3) gives
            // |−6| = 6.
            return Mathf.Abs(size.x * size.y * size.z * scale.x * scale.y * scale.z);
        }

        public static float GetSize_BoundsAxisSum(this GameObject obj)
        {
            Vector3 size = GetBoundsSize(obj);
            Vector3 scale = obj.transform.lossyScale;

            // Each axis is made absolute before summing, so a negative scale on one axis cannot
            // cancel another.
            return Mathf.Abs(size.x * scale.x) + Mathf.Abs(size.y * scale.y) + Mathf.Abs(size.z * scale.z);
        }

        public static float GetSize_BoundsSurfaceArea(this GameObject obj)
        {
            //surfaceArea = 2(l*w + l*d + w*d)
            Vector3 size = GetBoundsSize(obj);
            Vector3 scale = obj.transform.lossyScale;
            // Scaling and taking absolute values first means the formula below sees real edge
            // lengths: a size of (1,2,3) at unit scale gives 2(2+3+6) = 22.
            size.Set(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z));

            return 2 * ((size.x * size.y) + (size.x * size.z) + (size.y * size.z));
        }

        /// <summary>
        /// Returns mesh-space size without scale. It reads a MeshFilter first and only falls back
        /// to a SkinnedMeshRenderer if there is none, so the object is expected to have one of the
        /// two, with a shared mesh.
        /// </summary>
        public static Vector3 GetBoundsSize(GameObject obj)
        {
            MeshFilter meshFilter;
            if ((meshFilter = obj.GetComponent<MeshFilter>()) != null)
            {
                return meshFilter.sharedMesh.bounds.size;
            }
            else
            {
                SkinnedMeshRenderer skinnedMeshRenderer = obj.GetComponent<SkinnedMeshRenderer>();
                return skinnedMeshRenderer.sharedMesh.bounds.size;
            }
        }


        /// <summary>
        /// The body is empty, so calling it leaves the object, merger and naming data as they are.
        /// </summary>
        public static void SavePrefab(this GameObject combinedObject, Merger merger, NamingData namingData, bool showProgressBar)
        {
        }


        //*********
        //GAMEOBJECT HELPERS
        //*********

        public static void RemoveAllComponentsInChildrenOfType<T>(this GameObject obj) where T : UnityEngine.Object
        {
            MergerFunctions.DestroyObjectDelegate destroyObjectDelegate = MergerFunctions.GetDestroyObjectFunction();
            // GetComponentsInChildren includes obj itself and, with no flag passed, skips inactive
            // children. Taking the array before destroying means the deletions cannot disturb the
            // loop.
            T[] componentsInChildren = obj.GetComponentsInChildren<T>();
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                destroyObjectDelegate(componentsInChildren[i]);
            }
        }

        public static void RemoveAllComponentsInChildrenOfType(this GameObject obj, string type, bool searchAssembly)
        {
            MergerFunctions.DestroyObjectDelegate destroyObjectDelegate = MergerFunctions.GetDestroyObjectFunction();
            // Type.GetType only resolves names it can find from this assembly or core ones unless
            // the name is assembly-qualified; searchAssembly routes the lookup through
            // MergerFunctions instead.
            Type componentType = searchAssembly ? MergerFunctions.GetTypeFromString(type) : Type.GetType(type);
            if (componentType != null)
            {
                Component[] componentsInChildren = obj.GetComponentsInChildren(componentType);
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    destroyObjectDelegate(componentsInChildren[i]);
                }
            }
            else
            {
                // An unresolved type logs a warning with obj as the context, and nothing is
                // destroyed.
                Debug.LogWarningFormat(obj, "Could not find Type: {0}", new object[]
                {
                type
                });
            }
        }
    }
}
