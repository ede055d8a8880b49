/*
 * Builds a Merger's output: combined meshes under a new root object, an LODGroup over per-level
 * children, and optionally colliders, a stripped copy of the raw hierarchy and duplicated objects.
 * Generate picks one of three paths: static merge, skinned merge, or skinned merge followed by
 * moving a copy of the raw hierarchy into the combined transform. The static and skinned paths
 * first destroy the previous output. They then compute material-merge data once and pass it down
 * through the LOD-level, per-material and per-mesh steps. The one NamingData instance is mutated
 * at each step, so generated names depend on the order of calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Builds the merged objects, LOD levels, colliders and custom components for a Merger.
    /// </summary>
    public class MergerGenerator
    {
        public const string DEFAULT_PATH = "Assets/AdvancedMergerToolkit/Generator/Prefabs";
        /// <summary>
        /// The largest value a 16-bit index can hold; it is the group size when meshes are split
        /// and the vertex count at which a combined mesh switches to 32-bit indices.
        /// </summary>
        public const int VERTICES_LIMIT = 65535;

        /// <summary>
        /// The skinned flag decides the path; the duplicate flag only matters when skinned merging
        /// is on.
        /// </summary>
        public void Generate(Merger main, bool showProgressBar)
        {
            if (main.mergeSkinnedMeshes)
            {
                if (main.skinnedMeshesGenerateDuplicate)
                {
                    GenerateClonedSkinnedCleaned(main, showProgressBar);
                }
                else
                {
                    GenerateFinalSkinnedObject(main, showProgressBar);
                }
            }
            else
            {
                GenerateFinalObject(main, showProgressBar);
            }
        }

        private void GenerateFinalObject(Merger main, bool showProgressBar)
        {
            try
            {
                // Originals are switched on before anything is gathered and switched off again
                // only after every step succeeds; if an exception escapes, the finally block still
                // unloads assets but the originals stay enabled.
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Preparing Generation", 0f);
                main.SetOriginalObjectsEnabled(true);
                Cleanup(main);

                // These lists are filled through the out parameters only when a grid is used; with
                // grid type 0 they stay empty and are never read.
                List<Vector3> gridMin = new List<Vector3>();
                List<Vector3> gridMax = new List<Vector3>();
                List<GameObject> objects;
                if (main.mergerGrid.gridType != 0)
                {
                    objects = main.mergerGrid.GetAvailableObjects(main, out gridMin, out gridMax);
                }
                else
                {
                    objects = main.GetAvailableObjects();
                }

                NamingData namingData = new NamingData();
                namingData.nameMain = main.name;
                namingData.pathMainFolder = main.pathToParentFolder;

                // The new root is parented under main.combined, which Cleanup has just emptied.
                GameObject mainObject = GenerateMainObject(main, main.combined, namingData);
                // May add a default LOD to main.lods itself when that list is empty.
                List<MergerLOD> lods = GetMergerLODsNonEmpty(main);
                MergerFunctions.PrepareFolders(namingData);
                // Material data is computed once over all objects before any grid split, so every
                // cell shares the same merged-material result.
                MergerSavedData materialMergerData = GenerateMaterialMergerData(main, namingData, lods, objects);

                if (main.mergerGrid.gridType != 0)
                {
                    // Each cell gets its own node, and GenerateObjectMerger adds a separate
                    // LODGroup to that node, so a grid yields one LODGroup per cell.
                    List<List<GameObject>> gridCells = main.mergerGrid.SplitIntoGrid_ByType(objects, gridMin, gridMax);
                    for (int i = 0; i < gridCells.Count; i++)
                    {
                        namingData.SetNameGridName(i);
                        GameObject gridNode = new GameObject(namingData.nameGridNode);
                        TransformFunctions.SetCleanParent(gridNode.transform, mainObject.transform);
                        GenerateObjectMerger(main, namingData, gridNode, gridCells[i], lods, materialMergerData, showProgressBar);
                        GenerateColliders(main, gridNode, gridCells[i], showProgressBar);
                    }
                }
                else
                {
                    namingData.SetNameGridName(0);
                    GenerateObjectMerger(main, namingData, mainObject, objects, lods, materialMergerData, showProgressBar);
                    GenerateColliders(main, mainObject, objects, showProgressBar);
                }

                // Custom components and duplicated objects are built once at the root, not per
                // grid cell.
                GenerateCustomComponents(main, mainObject, showProgressBar);
                GenerateDuplicatedGameObjects(main, mainObject, showProgressBar);
                main.SetOriginalObjectsEnabled(false);
            }
            finally
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Unlike the static path, the skinned path has no grid, colliders, custom components or
        /// duplicates, and its root is parented under the target skeleton transform with the
        /// skinned prefix added to its name.
        /// </summary>
        private void GenerateFinalSkinnedObject(Merger main, bool showProgressBar)
        {
            try
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Preparing Skinned Generation", 0f);
                main.SetOriginalObjectsEnabled(true);
                Cleanup(main);

                List<GameObject> objects = main.GetAvailableObjects();

                NamingData namingData = new NamingData();
                namingData.nameMain = string.Format("{0}_{1}", main.skinnedMeshesGeneratedPrefix, main.name);
                namingData.pathMainFolder = main.pathToParentFolder;

                GameObject mainObject = GenerateMainObject(main, main.skinnedTargetSkeletonTransform, namingData);
                List<MergerLOD> lods = GetMergerLODsNonEmpty(main);
                MergerFunctions.PrepareFolders(namingData);
                MergerSavedData materialMergerData = GenerateMaterialMergerData(main, namingData, lods, objects);

                namingData.SetNameGridName(0);
                GenerateObjectMerger(main, namingData, mainObject, objects, lods, materialMergerData, showProgressBar);
                main.SetOriginalObjectsEnabled(false);
            }
            finally
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Runs the full skinned generation first, then instantiates the raw hierarchy, parents the
        /// copy under main.combined, and lifts its children out. After that it calls the Merger's
        /// destroy helpers on raw and combined and destroys the empty copy root.
        /// </summary>
        private void GenerateClonedSkinnedCleaned(Merger main, bool showProgressBar)
        {
            try
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "Skinned Generation", "Generating Duplicated GameObject", 0.5f);
                GenerateFinalSkinnedObject(main, showProgressBar);

                Transform clone = Object.Instantiate<GameObject>(main.raw.gameObject).transform;
                TransformFunctions.SetCleanParent(clone, main.combined);

                // Iterates backwards because each SetParent removes a child from the clone and
                // shifts later indices; with 3 children the loop visits 2, 1, 0 and every index is
                // still valid.
                for (int i = clone.childCount - 1; i >= 0; i--)
                {
                    clone.GetChild(i).SetParent(main.combined);
                }

                main.DestroyGeneratedSkinnedObjects(main.raw);
                main.DestroyNonGeneratedSkinnedObjects(main.combined, true);

                MergerFunctions.DestroyObjectDelegate destroyObject = MergerFunctions.GetDestroyObjectFunction();
                destroyObject(clone.gameObject);
            }
            finally
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Returns null when no LOD has material merging (index -1); that null is passed on
        /// unchanged to every GenerateLODLevel call. The index is used directly on the list
        /// returned by GetMergerLODsNonEmpty.
        /// </summary>
        private MergerSavedData GenerateMaterialMergerData(Merger main, NamingData namingData, List<MergerLOD> lods, List<GameObject> objs)
        {
            MergerSavedData savedData = null;
            int lodIndex = main.GetFirstMergerMaterialLod();
            if (lodIndex != -1)
            {
                MergerLOD lod = lods[lodIndex];
                MergerMaterial mergerMaterial = lod.mergerMaterial;
                // The Merger's out-of-bounds UV setting is copied onto the material before it
                // generates any data, so both routes below see it.
                mergerMaterial.calculateForOutOfBoundsUvs = main.calculateForOutOfBoundsUvs;

                List<MergerObjectInfo> mergerObjects = MergerFunctions.GetAllMergerObjectsLodAndUp(objs, lod.materialsToIgnore, lodIndex, lod.minimumSize);
                if (mergerMaterial.materialMergerType == EMergerMaterialType.Default)
                {
                    savedData = mergerMaterial.GenerateMaterialMergerData(mergerObjects, namingData);
                }
                else
                {
                    savedData = MaterialMergeWithPreBakedData(main, namingData, mergerObjects, mergerMaterial);
                }
            }
            return savedData;
        }

        /// <summary>
        /// Merges the material's own baked data with the global baked data. The first link seen for
        /// each original material is kept, so local entries win over global ones with the same
        /// material. Objects whose material has no link go to a fresh material merge. With no baked
        /// data at all it falls back to a full normal merge.
        /// </summary>
        private MergerSavedData MaterialMergeWithPreBakedData(Merger main, NamingData namingData, List<MergerObjectInfo> mergerObjs, MergerMaterial mergerMaterial)
        {
            MergerSavedData savedData = null;
            List<MergerObjectInfo> remainingObjects = new List<MergerObjectInfo>(mergerObjs.Count);
            List<MergerMaterialBakedData> bakedData = new List<MergerMaterialBakedData>(mergerMaterial.bakedData);

            if (mergerMaterial.useGlobalBakedData)
            {
                List<MergerMaterialBakedData> globalBakedData = MergerGlobalOptions.Options.bakedData;
                if (globalBakedData != null)
                {
                    // Global data is appended after the local entries, which is what gives local
                    // entries priority in the ContainsKey check below.
                    bakedData.AddRange(globalBakedData);
                }
            }

            if (bakedData.Count > 0)
            {
                Dictionary<Material, MergerMaterialObjectsLink> linkByMaterial = new Dictionary<Material, MergerMaterialObjectsLink>();
                List<MergerMaterialObjectsLink> links = new List<MergerMaterialObjectsLink>();

                for (int i = 0; i < bakedData.Count; i++)
                {
                    if (bakedData[i] == null)
                    {
                        continue;
                    }

                    // Baked data that reports itself invalid is regenerated in place before its
                    // saved links are read.
                    if (!bakedData[i].IsSavedDataValid())
                    {
                        bakedData[i].GenerateMergedMaterialData();
                    }

                    List<MergerMaterialObjectsLink> savedLinks = bakedData[i].savedLinkedData;
                    if (savedLinks == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < savedLinks.Count; j++)
                    {
                        if (!linkByMaterial.ContainsKey(savedLinks[j].originalMaterial))
                        {
                            // A new link object is built from each saved link, and the objects
                            // found below are added to these new links.
                            MergerMaterialObjectsLink link = new MergerMaterialObjectsLink(savedLinks[j]);
                            linkByMaterial[savedLinks[j].originalMaterial] = link;
                            links.Add(link);
                        }
                    }
                }

                // With out-of-bounds UVs enabled, a mesh that reports out-of-bounds UVs joins its
                // baked link only if the link's bounds contain them; otherwise it is merged
                // normally. A mesh reporting none joins the link directly.
                if (main.calculateForOutOfBoundsUvs)
                {
                    foreach (MergerObjectInfo info in mergerObjs)
                    {
                        if (linkByMaterial.ContainsKey(info.material))
                        {
                            Vector4 outOfBounds;
                            if (info.mesh.GetOutOfBounds(out outOfBounds))
                            {
                                if (linkByMaterial[info.material].IsInsideBounds(outOfBounds))
                                {
                                    linkByMaterial[info.material].objects.Add(info);
                                }
                                else
                                {
                                    remainingObjects.Add(info);
                                }
                            }
                            else
                            {
                                linkByMaterial[info.material].objects.Add(info);
                            }
                        }
                        else
                        {
                            remainingObjects.Add(info);
                        }
                    }

                    savedData = new MergerSavedData();
                    // In this branch baked links go to bakedMaterialsLink and freshly generated
                    // links to materialsLink; the other branch keeps both in materialsLink via
                    // CombineMaterialsLink.
                    savedData.bakedMaterialsLink = links;
                    if (remainingObjects.Count > 0)
                    {
                        MergerSavedData remainingData = mergerMaterial.GenerateMaterialMergerData(remainingObjects, namingData);
                        savedData.materialsLink = remainingData.materialsLink;
                    }
                }
                else
                {
                    // Without the out-of-bounds check, any object whose material has a baked link
                    // is assigned to it regardless of its UVs.
                    foreach (MergerObjectInfo info in mergerObjs)
                    {
                        if (linkByMaterial.ContainsKey(info.material))
                        {
                            linkByMaterial[info.material].objects.Add(info);
                        }
                        else
                        {
                            remainingObjects.Add(info);
                        }
                    }

                    savedData = new MergerSavedData();
                    savedData.materialsLink = links;
                    if (remainingObjects.Count > 0)
                    {
                        MergerSavedData remainingData = mergerMaterial.GenerateMaterialMergerData(remainingObjects, namingData);
                        savedData.CombineMaterialsLink(remainingData);
                    }
                }
            }
            else
            {
                savedData = mergerMaterial.GenerateMaterialMergerData(mergerObjs, namingData);
            }
            return savedData;
        }

        private void Cleanup(Merger main)
        {
            main.DestroyCombinedCollection();
        }

        /// <summary>
        /// When main.lods is null, a new one-entry list is returned but not stored on main; when it
        /// is empty, the default entry is added to main.lods itself. The default covers every
        /// object (minimum size 0, 100% of meshes).
        /// </summary>
        private List<MergerLOD> GetMergerLODsNonEmpty(Merger main)
        {
            List<MergerLOD> lods = main.lods;
            if (lods == null || lods.Count == 0)
            {
                if (lods == null)
                {
                    lods = new List<MergerLOD>();
                }
                lods.Add(new MergerLOD());
                lods[0].minimumSize = 0f;
                lods[0].percentageOfMeshes = 100f;
            }
            return lods;
        }

        private GameObject GenerateMainObject(Merger main, Transform targetParent, NamingData namingData)
        {
            GameObject mainObject = new GameObject(namingData.nameMain);
            TransformFunctions.SetCleanParent(mainObject.transform, targetParent);
            return mainObject;
        }

        private void GenerateObjectMerger(Merger main, NamingData namingData, GameObject parent, List<GameObject> objs, List<MergerLOD> lods, MergerSavedData materialMergerData, bool showProgressBar)
        {
            // A single LOD with transition percentage 0 is built straight under the parent with no
            // LODGroup, and its lodType is not consulted; any other setup gets a full LODGroup.
            if (lods.Count == 1 && lods[0].lodPercentage == 0f)
            {
                lods[0].lodLevel = 0;
                GenerateLODLevel(parent.transform, main, namingData, 0, lods[0], objs, materialMergerData);
            }
            else
            {
                GenerateAllLodLevels(main, namingData, parent, objs, lods, materialMergerData, showProgressBar);
            }
        }

        private void GenerateAllLodLevels(Merger main, NamingData namingData, GameObject parent, List<GameObject> objs, List<MergerLOD> lods, MergerSavedData materialMergerData, bool showProgressBar)
        {
            // The LODGroup is added to the parent passed in, so each grid node or the main root
            // owns its own group.
            LODGroup lodGroup = parent.AddComponent<LODGroup>();
            LOD[] lodArray = new LOD[lods.Count];

            MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Generating LODs", 0f);
            for (int i = 0; i < lods.Count; i++)
            {
                // The fraction is i divided by the count, so with 4 LODs the bar shows 0, 0.25,
                // 0.5 and 0.75.
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", string.Format("Generating LODs - LOD {0} / {1}", i, lods.Count), (float)i / lods.Count);
                // lodLevel is written back onto each MergerLOD as its list index before generation
                // uses it.
                lods[i].lodLevel = i;

                GameObject lodObject = null;
                switch (lods[i].lodType)
                {
                    case EMergerLodType.DefaultMerger:
                        lodObject = GenerateLODLevel(parent.transform, main, namingData, i, lods[i], objs, materialMergerData);
                        break;
                    case EMergerLodType.SpecificObject:
                        lodObject = GenerateSpecificLodObject(parent.transform, main, namingData, i, lods[i]);
                        break;
                }

                // An LOD whose type matches neither case produces no object, and its array slot
                // keeps the default LOD value.
                if (lodObject != null)
                {
                    Renderer[] renderers = lodObject.GetComponentsInChildren<Renderer>(true);
                    // Percentages become screen-relative heights on a 0–1 scale, e.g. 30 becomes
                    // 0.3; every renderer under the level object, inactive ones included, belongs
                    // to that LOD.
                    lodArray[i] = new LOD(lods[i].lodPercentage / 100f, renderers);
                }
            }

            lodGroup.SetLODs(lodArray);
            // Bounds are recalculated after SetLODs so they cover the renderers just assigned.
            lodGroup.RecalculateBounds();
            lodGroup.fadeMode = main.LodFadeMode;
            lodGroup.animateCrossFading = main.LodFadeGroupAnimateCrossfading;
        }

        private void GenerateColliders(Merger main, GameObject parent, List<GameObject> objs, bool showProgressBar)
        {
            if (main.cc_unityColliders)
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Generating Colliders", 0.33f);
                // The colliders object is reparented under the same parent transform that was
                // passed to ColliderFunctions.GenerateColliders.
                GameObject colliders = ColliderFunctions.GenerateColliders(parent.transform, objs);
                colliders.transform.SetParent(parent.transform);
            }
        }

        /// <summary>
        /// Copies the whole raw hierarchy and strips component types according to the cc_ flags.
        /// Whatever is left, scripts included, is kept under a child named "Custom Components" so
        /// the merged result still carries it.
        /// </summary>
        private void GenerateCustomComponents(Merger main, GameObject parent, bool showProgressBar)
        {
            if (main.cc_includeCustomComponents)
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Generating Custom Components", 0.5f);
                GameObject customComponents = Object.Instantiate<GameObject>(main.raw.gameObject);

                if (main.cc_colliders)
                {
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<Collider>(customComponents);
                }

                if (main.cc_allRenderersAndMeshFilters)
                {
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<LODGroup>(customComponents);
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<Renderer>(customComponents);
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<MeshFilter>(customComponents);
                }

                if (main.cc_specificComponents != null)
                {
                    for (int i = 0; i < main.cc_specificComponents.Count; i++)
                    {
                        // Each configured type is removed throughout the copy; the last flag is
                        // passed on to the removal helper unchanged.
                        GameObjectFunctions.RemoveAllComponentsInChildrenOfType(customComponents, main.cc_specificComponents[i], main.cc_specificComponents_SearchThroughAssembly);
                    }
                }

                customComponents.name = "Custom Components";
                customComponents.transform.SetParent(parent.transform);
            }
        }

        private void GenerateDuplicatedGameObjects(Merger main, GameObject parent, bool showProgressBar)
        {
            if (main.AllowDuplicatedGameObjectsGeneration)
            {
                MergerFunctions.DestroyObjectDelegate destroyObject = MergerFunctions.GetDestroyObjectFunction();
                GameObject clonedRoot = new GameObject("Cloned GameObjects");
                TransformFunctions.SetCleanParent(clonedRoot.transform, parent.transform);

                // GetComponentsInChildren without includeInactive skips MergerObjects on inactive
                // objects, so those are never duplicated.
                MergerObject[] mergerObjects = main.raw.GetComponentsInChildren<MergerObject>();
                foreach (MergerObject mergerObject in mergerObjects)
                {
                    if (mergerObject.generateDuplicatedGameObject)
                    {
                        GameObject clone = Object.Instantiate<GameObject>(mergerObject.gameObject);
                        // strip the "(Clone)" suffix
                        clone.name = clone.name.Remove(clone.name.Length - 7);
                        clone.transform.SetParent(clonedRoot.transform);
                        // The world position and rotation are copied from the source after
                        // parenting, so the duplicate sits exactly where the original is.
                        clone.transform.SetPositionAndRotation(mergerObject.transform.position, mergerObject.transform.rotation);
                        // The MergerObject component is removed from each duplicate, so duplicates
                        // do not carry it.
                        destroyObject(clone.GetComponent<MergerObject>());
                    }
                }
            }
        }

        /// <summary>
        /// Builds one LOD level under a new child. It takes that LOD's objects, replaces them with
        /// merged-material versions when this level merges materials, then groups them by material
        /// and optionally by baked lightmap. It hands each group to
        /// GenerateCombinedObjectForMaterial.
        /// </summary>
        private GameObject GenerateLODLevel(Transform parentObject, Merger main, NamingData namingData, int lodLevel, MergerLOD lodObject, List<GameObject> objs, MergerSavedData materialMergerData)
        {
            namingData.SetLodName(lodLevel);
            GameObject lodRoot = new GameObject(namingData.nameLod);
            TransformFunctions.SetCleanParent(lodRoot.transform, parentObject);

            List<MergerObjectInfo> mergerObjects = lodObject.GetMergerObjects(objs, true, true, -1);
            if (main.IsMergeMaterialsEnabled(lodLevel))
            {
                // Always the first merger material, matching the single data set built earlier by
                // GenerateMaterialMergerData.
                MergerMaterial mergerMaterial = main.GetFirstMergerMaterial();
                mergerMaterial.calculateForOutOfBoundsUvs = main.calculateForOutOfBoundsUvs;
                mergerObjects = mergerMaterial.MergeAllObjects(mergerObjects, materialMergerData);
            }

            Dictionary<Material, List<MergerObjectInfo>> objectsPerMaterial = MergerObjectInfo.SplitListPerMaterial(mergerObjects);
            // The running index is appended to the material name, so two materials that share a
            // name still get distinct names, e.g. "Stone_0" and "Stone_1".
            int materialIndex = 0;
            foreach (KeyValuePair<Material, List<MergerObjectInfo>> materialEntry in objectsPerMaterial)
            {
                if (main.KeepLightmapReference)
                {
                    Dictionary<int, List<MergerObjectInfo>> objectsPerLightmap = MergerObjectInfo.SplitObjectsByBakedLightmapIndex(materialEntry.Value);
                    int lightmapCounter = 0;
                    foreach (KeyValuePair<int, List<MergerObjectInfo>> lightmapEntry in objectsPerLightmap)
                    {
                        GenerateCombinedObjectForMaterial(main, materialEntry.Key, lightmapEntry.Value, lodRoot.transform, namingData, materialIndex, lightmapCounter, lightmapEntry.Key);
                        lightmapCounter++;
                    }
                }
                else
                {
                    // -1 tells the mesh builders that no baked lightmap applies.
                    GenerateCombinedObjectForMaterial(main, materialEntry.Key, materialEntry.Value, lodRoot.transform, namingData, materialIndex, 0, -1);
                }
                materialIndex++;
            }
            return lodRoot;
        }

        /// <summary>
        /// Sets the material and lightmap parts of the name, then builds one mesh or, with the
        /// vertex limit on, one mesh per group. The static or skinned builder is chosen by
        /// main.mergeSkinnedMeshes.
        /// </summary>
        private void GenerateCombinedObjectForMaterial(Merger main, Material material, List<MergerObjectInfo> objects, Transform targetParent, NamingData namingData, int materialExtraIndex, int currentBakedLightmap, int bakedLightmapIndex = -1)
        {
            namingData.SetMaterialName(string.Format("{0}_{1}", material.name, materialExtraIndex));
            namingData.SetLightmapDataName(currentBakedLightmap);

            if (main.LimitVerticesPerMesh)
            {
                // Groups are capped at VERTICES_LIMIT vertices each, and each group's index goes
                // into the mesh name.
                List<List<MergerObjectInfo>> groups = MergerObjectInfo.SplitObjectsToGroupsOfMaximumVertices(objects, VERTICES_LIMIT);
                for (int i = 0; i < groups.Count; i++)
                {
                    namingData.SetMeshName(i);
                    if (main.mergeSkinnedMeshes)
                    {
                        CreateCombinedSkinnedObject(targetParent, main, namingData, material, groups[i], bakedLightmapIndex);
                    }
                    else
                    {
                        CreateCombinedObject(targetParent, main, namingData, material, groups[i], bakedLightmapIndex);
                    }
                }
            }
            else
            {
                namingData.SetMeshName(0);
                if (main.mergeSkinnedMeshes)
                {
                    CreateCombinedSkinnedObject(targetParent, main, namingData, material, objects, bakedLightmapIndex);
                }
                else
                {
                    CreateCombinedObject(targetParent, main, namingData, material, objects, bakedLightmapIndex);
                }
            }
        }

        /// <summary>
        /// Uses a prepared object as an LOD level instead of merging. Every LODGroup inside the
        /// copy keeps only the renderers of the nearest available level and then has the group
        /// itself destroyed. It returns the copy, not lodRoot, so only the copy's renderers are
        /// registered for this level.
        /// </summary>
        private GameObject GenerateSpecificLodObject(Transform parentObject, Merger main, NamingData namingData, int lodLevel, MergerLOD mergerLod)
        {
            namingData.SetLodName(lodLevel);
            GameObject lodRoot = new GameObject(namingData.nameLod);
            TransformFunctions.SetCleanParent(lodRoot.transform, parentObject);

            GameObject specificObject = Object.Instantiate<GameObject>(mergerLod.so_SpecificLodObject);
            // The source may have been hidden by an earlier run, so the copy is switched on
            // explicitly.
            specificObject.SetActive(true);
            if (mergerLod.so_ResetLocalCoordinates)
            {
                TransformFunctions.SetCleanParent(specificObject.transform, lodRoot.transform);
            }
            else
            {
                specificObject.transform.SetParent(lodRoot.transform);
            }

            LODGroup[] lodGroups = lodRoot.GetComponentsInChildren<LODGroup>(true);
            MergerFunctions.DestroyObjectDelegate destroyObject = MergerFunctions.GetDestroyObjectFunction();
            foreach (LODGroup lodGroup in lodGroups)
            {
                LOD[] groupLods = lodGroup.GetLODs();
                // Clamps to the group's last level: for lodLevel 3 and a nested group with 2
                // levels, level 1 is kept and level 0's renderer objects are destroyed.
                int keptLevel = Mathf.Min(lodLevel, groupLods.Length - 1);
                for (int i = 0; i < groupLods.Length; i++)
                {
                    if (i == keptLevel)
                    {
                        continue;
                    }

                    Renderer[] renderers = groupLods[i].renderers;
                    foreach (Renderer renderer in renderers)
                    {
                        // Renderer slots in an LOD can be empty, so each entry is checked before
                        // its object is destroyed.
                        if (renderer != null && renderer.gameObject != null)
                        {
                            destroyObject(renderer.gameObject);
                        }
                    }
                }
                destroyObject(lodGroup);
            }

            if (mergerLod.so_HideOriginalAfterMerger)
            {
                mergerLod.so_SpecificLodObject.SetActive(false);
            }
            return specificObject;
        }

        /// <summary>
        /// Combines static meshes into one MeshRenderer object using a single material; an empty
        /// list produces no object. When a baked lightmap index is given, each part is generated
        /// with its own lightmap offset and scale, so the renderer and the manual setup component
        /// use the identity (1,1,0,0).
        /// </summary>
        private void CreateCombinedObject(Transform parentObject, Merger main, NamingData namingData, Material material, List<MergerObjectInfo> objects, int bakedLightmapIndex = -1)
        {
            if (objects.Count == 0)
            {
                return;
            }

            GameObject combinedObject = new GameObject(namingData.nameMesh);
            MeshRenderer meshRenderer = combinedObject.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = material;

            bool useBakedLightmap = bakedLightmapIndex != -1;
            if (useBakedLightmap)
            {
                MergerManualLightmapSetup lightmapSetup = combinedObject.AddComponent<MergerManualLightmapSetup>();
                lightmapSetup.bakedLightmapIndex = bakedLightmapIndex;
                lightmapSetup.bakedLightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
                meshRenderer.lightmapIndex = bakedLightmapIndex;
                meshRenderer.lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
            }

            // Non-overlapping lightmap rects are computed only without a baked lightmap and for
            // two or more parts.
            bool separateLightmapUvs = !useBakedLightmap && main.NoLightmapUvOverlap && objects.Count > 1;
            if (separateLightmapUvs)
            {
                MeshFunctions.CalculateLightmapUvOffsetAndScale(objects);
            }

            float vertexCount = 0f;
            CombineInstance[] combineInstances = new CombineInstance[objects.Count];
            for (int i = 0; i < objects.Count; i++)
            {
                // Maps each part into the parent's local space; the combined object is later given
                // the parent's world pose, so the vertices land back in their original world
                // positions.
                Matrix4x4 matrix = parentObject.transform.worldToLocalMatrix * objects[i].gameObject.transform.localToWorldMatrix;
                if (separateLightmapUvs)
                {
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].lightmapUvRect);
                }
                else if (useBakedLightmap)
                {
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].bakedLightmapUvOffsetAndScale);
                }
                else
                {
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh();
                }
                vertexCount += combineInstances[i].mesh.vertexCount;
                combineInstances[i].transform = matrix;
            }

            Mesh mesh = new Mesh();
            mesh.name = string.Format("Mesh_{0}", namingData.nameMesh);
            MeshFilter meshFilter = combinedObject.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = mesh;
            // 32-bit indices are set before CombineMeshes so the combined mesh can hold more than
            // 65535 vertices; they are also used whenever per-mesh limiting is on.
            if (vertexCount >= VERTICES_LIMIT || main.LimitVerticesPerMesh)
            {
                meshFilter.sharedMesh.indexFormat = IndexFormat.UInt32;
            }
            // Sub-meshes are merged into one, matching the single shared material.
            mesh.CombineMeshes(combineInstances, true);

            // Parenting without keeping world position, then copying the parent's world pose,
            // leaves the child at the parent's position and rotation.
            combinedObject.transform.SetParent(parentObject, false);
            combinedObject.transform.position = parentObject.position;
            combinedObject.transform.rotation = parentObject.rotation;
        }

        /// <summary>
        /// Builds one SkinnedMeshRenderer from mixed parts. Each skinned source adds its bones
        /// once, and later parts from the same renderer reuse its bone offset. A non-skinned part
        /// adds one bone, its linked transform. Bone weights are appended part by part in the same
        /// order as the combine instances.
        /// </summary>
        private void CreateCombinedSkinnedObject(Transform parentObject, Merger main, NamingData namingData, Material material, List<MergerObjectInfo> objects, int bakedLightmapIndex = -1)
        {
            if (objects.Count == 0)
            {
                return;
            }

            GameObject combinedObject = new GameObject(namingData.nameMesh);
            SkinnedMeshRenderer skinnedRenderer = combinedObject.AddComponent<SkinnedMeshRenderer>();
            skinnedRenderer.sharedMaterial = material;

            bool useBakedLightmap = bakedLightmapIndex != -1;
            if (useBakedLightmap)
            {
                skinnedRenderer.lightmapIndex = bakedLightmapIndex;
                skinnedRenderer.lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
            }

            bool separateLightmapUvs = !useBakedLightmap && main.NoLightmapUvOverlap && objects.Count > 1;
            if (separateLightmapUvs)
            {
                MeshFunctions.CalculateLightmapUvOffsetAndScale(objects);
            }

            float vertexCount = 0f;
            int boneCount = 0;
            Dictionary<Renderer, int> boneOffsetByRenderer = new Dictionary<Renderer, int>();
            List<BoneWeight> boneWeights = new List<BoneWeight>();
            List<Transform> bones = new List<Transform>();
            List<Matrix4x4> bindposes = new List<Matrix4x4>();
            CombineInstance[] combineInstances = new CombineInstance[objects.Count];

            for (int i = 0; i < objects.Count; i++)
            {
                // Parts are combined in world space here, unlike the static builder; the bindposes
                // below account for this.
                Matrix4x4 matrix = objects[i].gameObject.transform.localToWorldMatrix;
                SkinnedMeshRenderer sourceRenderer = objects[i].renderer as SkinnedMeshRenderer;
                if (sourceRenderer)
                {
                    if (!boneOffsetByRenderer.ContainsKey(sourceRenderer))
                    {
                        // Offsets accumulate: renderer A with 20 bones gets offset 0, a static
                        // part then takes bone 20, and renderer B with 10 bones gets offset 21,
                        // giving 31 bones.
                        boneOffsetByRenderer[sourceRenderer] = boneCount;
                        Transform[] sourceBones = sourceRenderer.bones;
                        for (int j = 0; j < sourceBones.Length; j++)
                        {
                            bones.Add(sourceBones[j]);
                            // World-space vertices are first taken back into the source renderer's
                            // local space by worldToLocal, then the mesh's original bindpose is
                            // applied.
                            bindposes.Add(sourceRenderer.sharedMesh.bindposes[j] * sourceRenderer.transform.worldToLocalMatrix);
                        }
                        boneCount += sourceBones.Length;
                    }
                    objects[i].mesh.ApplySkinnedChange(boneOffsetByRenderer[sourceRenderer], boneWeights);
                }
                else
                {
                    objects[i].mesh.AddSkinnedBoneToMesh(boneCount, boneWeights);
                    boneCount++;
                    bones.Add(objects[i].mesh.linkedTransform);
                    // A static part's bindpose is the inverse of its linked transform, so the
                    // world-space vertices move rigidly with that transform.
                    bindposes.Add(objects[i].mesh.linkedTransform.worldToLocalMatrix);
                }

                if (separateLightmapUvs)
                {
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].lightmapUvRect);
                }
                else if (useBakedLightmap)
                {
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].bakedLightmapUvOffsetAndScale);
                }
                else
                {
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh();
                }
                vertexCount += combineInstances[i].mesh.vertexCount;
                combineInstances[i].transform = matrix;
            }

            Mesh mesh = new Mesh();
            mesh.name = string.Format("Mesh_{0}", namingData.nameMesh);
            skinnedRenderer.sharedMesh = mesh;
            if (vertexCount >= VERTICES_LIMIT || main.LimitVerticesPerMesh)
            {
                skinnedRenderer.sharedMesh.indexFormat = IndexFormat.UInt32;
            }
            mesh.CombineMeshes(combineInstances, true);

            // Bones, weights and bindposes are assigned after CombineMeshes because the weights
            // attach to the combined vertices, which exist only after combining.
            skinnedRenderer.bones = bones.ToArray();
            skinnedRenderer.sharedMesh.boneWeights = boneWeights.ToArray();
            skinnedRenderer.sharedMesh.bindposes = bindposes.ToArray();

            combinedObject.transform.SetParent(parentObject);
            combinedObject.transform.position = parentObject.position;
            combinedObject.transform.rotation = parentObject.rotation;
        }
    }
}
