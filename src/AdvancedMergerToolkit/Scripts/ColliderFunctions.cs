/*
 * Gathers the colliders of a set of objects under a new "Colliders" object placed under the
 * parent. GenerateColliders makes one holder per object that has colliders and matches its world
 * position, rotation and scale. It then adds to the holder a collider of each source type, and
 * CopyCollider fills it by reflection with public fields and read-write properties, level by level
 * up the Collider hierarchy. Objects excluded from the merger are skipped unless their
 * MergerObject keeps colliders.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


namespace AdvancedMergerToolkit
{
    //*
    //ColliderFunctions
    //*/
    public static class ColliderFunctions
    {
        //copies the colliders of the merged objects under one "Colliders" object, each at its object's place
        public static GameObject GenerateColliders(Transform parent, List<GameObject> objs)
        {
            GameObject root = new GameObject("Colliders");
            TransformFunctions.SetCleanParent(root.transform, parent);

            foreach (GameObject obj in objs)
            {
                MergerObject mergerObject = obj.GetComponent<MergerObject>();
                // Objects without a MergerObject are always processed; excluded ones only when
                // IncludeColliders is set.
                if (mergerObject != null && mergerObject.excludeGameObjectFromMerger && !mergerObject.IncludeColliders) continue;

                Collider[] colliders = obj.GetComponents<Collider>();
                if (colliders.Length == 0) continue;

                GameObject holder = new GameObject(obj.name);
                holder.layer = obj.layer;
                holder.transform.SetParent(root.transform);
                holder.transform.SetPositionAndRotation(obj.transform.position, obj.transform.rotation);
                Vector3 scale = obj.transform.lossyScale, rootScale = root.transform.lossyScale;
                // Dividing by the root's lossy scale gives the holder the object's world scale,
                // e.g. an object at 2 under a root at 0.5 gets a local scale of 4.
                holder.transform.localScale = new Vector3(scale.x / rootScale.x, scale.y / rootScale.y, scale.z / rootScale.z);

                foreach (Collider collider in colliders)
                {
                    // AddComponent with the runtime type makes a collider of the same kind as the
                    // source.
                    CopyCollider(collider, (Collider)holder.AddComponent(collider.GetType()));
                }
            }
            return root;
        }

        static void CopyCollider(Collider source, Collider target)
        {
            for (System.Type type = source.GetType(); typeof(Collider).IsAssignableFrom(type); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(target, field.GetValue(source));
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Indexers are left out because GetValue with no index arguments cannot read
                    // them.
                    if (property.CanRead && property.CanWrite && property.Name != "material" && property.GetIndexParameters().Length == 0)
                        property.SetValue(target, property.GetValue(source));
                }
            }
        }
    }
}
