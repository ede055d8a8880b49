/*
 * Provides a reparenting helper that zeroes local position and rotation, and a breadth-first walk
 * that runs a callback on a root and on each descendant the check admits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    //*
    //TransformFunctions
    //*/

    public static class TransformFunctions
    {
        public delegate bool CheckCanDoTransform<T>(Transform transform, T obj);

        public static void SetCleanParent(this Transform transform, Transform targetParent)
        {
            // SetParent keeps the world position here, but the next two lines then move the object
            // to the parent's origin and orientation; local scale is left unchanged.
            transform.SetParent(targetParent);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        public delegate void DoFunctionOnTransform<K>(Transform transform, K obj);

        public static void DoFunctionOnAllChildren<T, K>(this Transform transform, CheckCanDoTransform<T> checkCanDoTransform, T checkObj, DoFunctionOnTransform<K> doFunction, K doObj)
        {
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(transform);
            while (queue.Count > 0)
            {
                Transform transform2 = queue.Dequeue();
                // The root gets doFunction without being checked. A child that fails the check is
                // never enqueued, so its whole subtree is skipped.
                doFunction(transform2, doObj);
                for (int i = 0; i < transform2.childCount; i++)
                {
                    Transform child = transform2.GetChild(i);
                    if (checkCanDoTransform(child, checkObj))
                    {
                        queue.Enqueue(child);
                    }
                }
            }
        }
    }
}
