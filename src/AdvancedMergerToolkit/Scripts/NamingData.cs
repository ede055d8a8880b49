using System.Text.RegularExpressions;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Builds asset names as a chain in which each level appends "_i" to the level above. Setters
    /// must therefore run top-down: grid node, Lod, material, lightmap data, mesh. Example:
    /// nameMain "Rock", grid node 2 and Lod 0 give "Rock_2_0".
    /// </summary>
    public class NamingData
    {
        /// <summary>
        /// The name of the main object LOD Group.
        /// </summary>
        public string nameMain;

        /// <summary>
        /// The name of th current grid node.
        /// </summary>
        public string nameGridNode;

        /// <summary>
        /// The name of the current Lod.
        /// </summary>
        public string nameLod;

        /// <summary>
        /// The name of the current Lod's material.
        /// </summary>
        public string nameMaterial;

        /// <summary>
        /// The name of the current Lod's LightmapData.
        /// </summary>
        public string nameLightmapData;

        /// <summary>
        /// The name of the current mesh used inside the grid node inside the current Lod.
        /// </summary>
        public string nameMesh;

        /// <summary>
        /// The name of the current AmplifyImpostors Impostor Id.
        /// </summary>
        public string nameAmplifyImpostor;

        public string pathMainFolder;
        public string pathMainObjectFolder;
        public string pathTextures;
        public string pathMaterials;
        public string pathMeshes;
        public string pathSubstances;

        //Path related to AmplifyImpostor backups
        public string pathAmplifyImpostor;

        public void SetNameGridName(int i)
        {
            nameGridNode = GetGridNodeName(i);
        }

        public void SetLodName(int i)
        {
            nameLod = GetLodName(i);
        }

        /// <summary>
        /// Appends the material's own name rather than an index, e.g. "Rock_2_0_Stone".
        /// </summary>
        public void SetMaterialName(string materialName)
        {
            nameMaterial = $"{nameLod}_{materialName}";
        }

        public void SetLightmapDataName(int i)
        {
            nameLightmapData = GetLightmapDataName(i);
        }

        public void SetMeshName(int i)
        {
            nameMesh = GetMeshNodeName(i);
        }

        public void SetAmplifyImpostorsName(int i)
        {
            nameAmplifyImpostor = GetAmplifyImpostorsName(i);
        }
        public string GetGridNodeName(int i)
        {
            return GetName(nameMain, i);
        }

        public string GetLodName(int i)
        {
            return GetName(nameGridNode, i);
        }

        public string GetMaterialName(int i)
        {
            return GetName(nameLod, i);
        }
        public string GetLightmapDataName(int i)
        {
            return GetName(nameMaterial, i);
        }
        public string GetMeshNodeName(int i)
        {
            return GetName(nameLightmapData, i);
        }

        /// <summary>
        /// Built from the Lod name, so it sits beside materials rather than under them.
        /// </summary>
        public string GetAmplifyImpostorsName(int i)
        {
            return GetName(nameLod, i);
        }

        /// <summary>
        /// A null name gives just "_" followed by i.
        /// </summary>
        public string GetName(string name, int i)
        {
            return $"{name}_{i}";
        }
    }
}
