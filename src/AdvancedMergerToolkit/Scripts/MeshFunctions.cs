using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;


namespace AdvancedMergerToolkit
{
    //*
    //Mesh Funcions
    //*/

    public static class MeshFunctions
    {
        //*
        //Mesh Functions
        //*/

        public static List<MeshData> SplitSubMeshesIntoMeshes(this Mesh mesh, Transform transform, Material[] materials, Renderer renderer)
        {
            MeshData meshData = new MeshData(mesh, transform, renderer);

            return meshData.ExtractSubMeshesFromLinkedMesh(materials);
        }

        public static List<List<Vector2>> GetAllUVs(this Mesh mesh)
        {
            int uvLength = 4;
            #if MERGER_HD_UV
            uvLength = 8;
            #endif

            List<List<Vector2>> uvs = new List<List<Vector2>>(uvLength);

            for (int i = 0; i < uvLength; i++)
            {
                List<Vector2> uv = new List<Vector2>(mesh.vertexCount);
                mesh.GetUVs(i, uv);
                uvs.Add(uv);
            }

            return uvs;
        }

        public static void SetAllUVs(this Mesh mesh, List<List<Vector2>> uvs)
        {
            for (int i = 0; i < uvs.Count; i++)
            {
                mesh.SetUVs(i, uvs[i]);
            }
        }

        public static void CalculateLightmapUvOffsetAndScale(List<MergerObjectInfo> objects)
        {
            if (objects.Count == 0) return;

            float UVCount = Mathf.CeilToInt(Mathf.Sqrt(objects.Count) + 1);
            float w = 1f / UVCount;
            float h = 1f / UVCount;

            float UVSplit = UVCount - 1;

            float fullSplit = (1f / UVCount) / (UVCount);

            for (int i = 0; i < objects.Count; i++)
            {

                //calculate off set
                float offX = ((i % UVSplit) * fullSplit) + ((i % UVSplit) / UVCount);
                float offY = (Mathf.FloorToInt(i / UVSplit) * fullSplit) + (Mathf.FloorToInt(i / UVSplit) / UVCount);

                objects[i].lightmapUvRect = new Rect(offX, offY, w, h);
            }
        }


    }
}
