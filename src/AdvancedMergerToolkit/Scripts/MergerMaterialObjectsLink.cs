using System.Collections.Generic;
using UnityEngine;


namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Class that links a material from a mesh renderer, with all objects containing this material, that way, we can better group objects that share the same material, thus saving time by not performing extra calculations per material.
    /// </summary>
    [System.Serializable]
    public class MergerMaterialObjectsLink
    {
        /// <summary>
        /// The original material from the mesh component.
        /// </summary>
        public Material originalMaterial;

        /// <summary>
        /// All objects that are using the original material.
        /// </summary>
        public List<MergerObjectInfo> objects;

        /// <summary>
        /// The uv rect inside the merged atlas that this material's objects will be mapped to.
        /// </summary>
        public Rect targetRect;

        /// <summary>
        /// The final merged texture size
        /// </summary>
        public int targetTextureDimensions;

        /// <summary>
        /// What is the target merged material that this mesh will be overriden to.
        /// </summary>
        public Material targetMaterial;


        /// <summary>
        /// The min extents of the current uvs.
        /// </summary>
        public Vector2 outOfBoundsUvsMin;

        /// <summary>
        /// The max extents of the current uvs.
        /// </summary>
        public Vector2 outOfBoundsUvsMax;

        /// <summary>
        /// Simple flag to indicate that this uvs are out of bounds.
        /// </summary>
        public bool hasOutOfBoundsUvs = false;




        /// <summary>
        /// Creates a link for a material with its objects initialized.
        /// </summary>
        /// <param name="material"></param>
        public MergerMaterialObjectsLink(Material material)
        {
            originalMaterial = material;
            objects = new List<MergerObjectInfo>();
            targetRect = new Rect();
        }

        /// <summary>
        /// Creates a new link from another, with a new empty list of objects.
        /// </summary>
        /// <param name="link"></param>
        public MergerMaterialObjectsLink(MergerMaterialObjectsLink link)
        {
            // Copies the placement and target but not the objects or the out-of-bounds data, so
            // the copy starts with hasOutOfBoundsUvs false.
            originalMaterial = link.originalMaterial;
            objects = new List<MergerObjectInfo>();
            targetRect = link.targetRect;
            targetTextureDimensions = link.targetTextureDimensions;
            targetMaterial = link.targetMaterial;
        }


        /// <summary>
        /// offsetScale packs the offset in x,y and the scale in z,w. Returns false whenever
        /// hasOutOfBoundsUvs is false, even if the tile would fit.
        /// </summary>
        public bool IsInsideBounds(Vector4 offsetScale)
        {
            if (hasOutOfBoundsUvs)
            {
                Vector2 offset = new Vector2(offsetScale.x, offsetScale.y);
                Vector2 scale = new Vector2(offsetScale.z, offsetScale.w);

                // Example: scale (3,3) and offset (0,0) give halfCenterTile (1,1) and fullTile
                // (3,3), so this passes only when min <= 1 and max >= 3 on both axes.
                Vector2 halfCenterTile = ((scale - Vector2.one) / 2) + offset;
                Vector2 fullTile = scale + offset;


                return (

                    halfCenterTile.x >= outOfBoundsUvsMin.x &&
                    fullTile.x <= outOfBoundsUvsMax.x &&

                    halfCenterTile.y >= outOfBoundsUvsMin.y &&
                    fullTile.y <= outOfBoundsUvsMax.y
                );
            }

            return false;
        }
    }
}
