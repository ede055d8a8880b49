using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Wraps some of the settings of the Merger Material in an asset, so all other objects can use this similar merged material settings, and be baked all together!
    /// </summary>
    [CreateAssetMenu(fileName = "Material Merger Baked Data", menuName = "Assets/AdvancedMergerToolkit/Material Merger Baked Data", order = 1)]
    public class MergerMaterialBakedData : ScriptableObject
    {
        /// <summary>
        /// Contains all settings for Merged Materials.
        /// </summary>
        public MergerMaterialSettings genericMaterial;


        /// <summary>
        /// Passed unchanged to the merger together with genericMaterial.
        /// </summary>
        public List<MergerMaterialSettings> specificMaterials;


        /// <summary>
        /// Contains all required data to generate the Merged Material.
        /// </summary>
        public List<Material> materials;


        /// <summary>
        /// Contains all required data to generate the Merged Material.
        /// </summary>
        public List<GameObject> objects;

        /// <summary>
        /// Materials that will be ignored.
        /// </summary>
        public List<Material> materialsToIgnore;

        /// <summary>
        /// Saved data from the objects generated earlier.
        /// </summary>
        public List<MergerMaterialObjectsLink> savedLinkedData;


        /// <summary>
        /// Where to generate the savedLinkedData
        /// </summary>
        public string targetFolder;


        /// <summary>
        /// Determines if saved data is valid.
        /// </summary>
        public bool IsSavedDataValid()
        {
            if (savedLinkedData == null)
            {
                return false;
            }

            foreach (var savedData in savedLinkedData)
            {
                // One null entry, or one link missing either material, makes the whole set
                // invalid. An empty list counts as valid.
                if (savedData == null || savedData.originalMaterial == null || savedData.targetMaterial == null)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Generates the <see cref="savedLinkedData"/> variable with all saved data from all objects contained.
        /// </summary>
        public void GenerateMergedMaterialData()
        {
            try
            {
                // Null lists are replaced with empty ones on the asset itself, so the loops below
                // never see null.
                if (materials == null) materials = new List<Material>();
                if (objects == null) objects = new List<GameObject>();

                List<GameObject> allObjectsWithMeshesAndItsChildren = new List<GameObject>();


                for (int i = 0; i < objects.Count; i++)
                {
                    // Unassigned or destroyed entries are skipped, not treated as errors.
                    if (objects[i] == null)
                    {
                        continue;
                    }

                    var objectsWithMeshChildren = GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(objects[i].transform);


                    // Objects with no mesh or LOD group underneath add nothing to the merge.
                    if (objectsWithMeshChildren != null && objectsWithMeshChildren.Count > 0)
                    {
                        allObjectsWithMeshesAndItsChildren.AddRange(objectsWithMeshChildren);
                    }
                }

                List<MergerObjectInfo> objectInfoBaked = MergerFunctions.GetAllMergerObjectsLodAndUp(allObjectsWithMeshesAndItsChildren, materialsToIgnore, 0, 0f);


                // Add all other materials
                for (int i = 0; i < materials.Count; i++)
                {
                    if (materials[i] != null)
                    {
                        // A listed material enters the merge with no object attached, so it is
                        // baked even when no listed object uses it.
                        objectInfoBaked.Add(new MergerObjectInfo(null, null, null, materials[i]));
                    }
                }

                NamingData namingData = new NamingData();
                // The asset's own name is the main name used for the generated output.
                namingData.nameMain = this.name;

                MergerMaterial materialMerger = new MergerMaterial()
                {
                    specificMaterials = specificMaterials,
                    genericMaterial = genericMaterial,
                    mergeMaterial = true,
                    materialMergerType = EMergerMaterialType.Default
                };

                MergerSavedData finalData = materialMerger.GenerateMaterialMergerData(objectInfoBaked, namingData);
                // Replaces any earlier saved data outright rather than adding to it.
                savedLinkedData = finalData.materialsLink;


                // Reset objects from original material.
                for (int i = 0; i < savedLinkedData.Count; i++)
                {
                    // Saved links keep only the original and target material pairs, so the asset
                    // does not hold the objects gathered during this run.
                    savedLinkedData[i].objects = null;
                }

            }
            finally
            {

            }
        }
    }
}
