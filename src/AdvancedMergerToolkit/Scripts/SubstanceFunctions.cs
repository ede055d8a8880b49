/*
 * Offers one texture lookup that, as shown, returns null whatever texture, hash set or folder path
 * it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Concurrent;

using System.Security.Permissions;

namespace AdvancedMergerToolkit
{
    public static class SubstanceFunctions
    { 
        public static Texture GetSubstanceTexture(Texture texture, HashSet<int> exportedMaterialsHash, string pathSubstanceFolder)
        {
            return null;
        }
    }
}
