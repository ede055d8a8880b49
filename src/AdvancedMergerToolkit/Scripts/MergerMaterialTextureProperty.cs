/*
 * Serializable entry that names one or more shader properties together with their type, usage and
 * color parameter. IsValid fails on a null name list or on any null or empty name, and reports the
 * error against errorMessageObj.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
	[System.Serializable]
	public class MergerMaterialTextureProperty
	{
		public List<string> propertyName;

		public ETexturePropertyType propertyType;
		public ETexturePropertyUsageType propertyUsageType;
		public ETexturePropertyColorParameter propertyColorParameter;

		public bool IsValid(Object errorMessageObj, bool displayDialogue = true)
		{
			if (propertyName == null)
			{
				MergerFunctions.DisplayErrorDialog(errorMessageObj, "Material Texture Settings", "Property list must have at least one property", "Ok", displayDialogue);
				return false;
			}

			// An empty name list passes, since the loop never runs.
			foreach (string name in propertyName)
			{
				if (string.IsNullOrEmpty(name))
				{
					MergerFunctions.DisplayErrorDialog(errorMessageObj, "Material Texture Settings", "all properties must have a name", "Ok", displayDialogue);
					return false;
				}
			}

			return true;
		}
	}
}
