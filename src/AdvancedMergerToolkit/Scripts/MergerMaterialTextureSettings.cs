/*
 * Asset describing one generated texture: the source property names it reads, the property it
 * writes, its format, size and compression flags, a default color, and how offset and scale are
 * resolved. IsValid checks the target name, the property names, the nested properties to apply,
 * the offset/scale target the chosen mode needs, and the format. It stops at the first failure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit
{
	[CreateAssetMenu(fileName = "Texture Settings", menuName = "Assets/AdvancedMergerToolkit/TextureSettings", order = 1)]
	public class MergerMaterialTextureSettings : ScriptableObject
	{
		public string targetName;
		public List<string> properties;
		public string targetProperty;

		public TextureFormat textureFormat = TextureFormat.RGBA32;
		public int textureSize;
		public bool isNormalMap = false;
		public bool compressAtRunTime = true;
		public bool highQualityCompress = false;

		public Color defaultTextureColor;

		public List<MergerMaterialTextureProperty> propertiesToApply;

		public EOffsetScaleTargetType offsetAndScaleTarget = EOffsetScaleTargetType.Default;

		public List<string> offsetScaleTexturesTarget;

		public MergerMaterialTextureSettings offsetScaleMaterialTextureSettingsTarget;

		public bool IsValid(bool displayDialogue = true)
		{
			if (string.IsNullOrEmpty(targetName))
			{
				MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "Target Name must be assigned", "Ok", displayDialogue);
				return false;
			}

			// A null properties list is accepted; only entries inside a list are checked.
			if (properties != null)
			{
				foreach (string name in properties)
				{
					if (string.IsNullOrEmpty(name))
					{
						MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "All properties must not be empty", "Ok", displayDialogue);
						return false;
					}
				}
			}

			if (propertiesToApply != null)
			{
				foreach (MergerMaterialTextureProperty property in propertiesToApply)
				{
					// Null entries in propertiesToApply are skipped rather than rejected.
					if (property == null) { continue; }

					if (!property.IsValid(this, displayDialogue)) { return false; }
				}
			}

			// Only the target that the selected mode uses is checked; a null name list still
			// passes in ListOfProperties mode.
			if (offsetAndScaleTarget == EOffsetScaleTargetType.ListOfProperties)
			{
				if (offsetScaleTexturesTarget != null)
				{
					foreach (string target in offsetScaleTexturesTarget)
					{
						if (string.IsNullOrEmpty(target))
						{
							MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "All offsetScaleTexturesTarget must not be empty", "Ok", displayDialogue);
							return false;
						}
					}
				}
			}
			else if (offsetAndScaleTarget == EOffsetScaleTargetType.RefMaterialTextureSettings)
			{
				if (offsetScaleMaterialTextureSettingsTarget == null)
				{
					MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "OffsetScaleMaterialTextureSettingsTarget must not be empty", "Ok", displayDialogue);
					return false;
				}
			}

			// Rejects the DXT1 and DXT5 block formats and their crunched forms; every other format
			// passes here.
			switch (textureFormat)
			{
				case TextureFormat.DXT1:
				case TextureFormat.DXT5:
				case TextureFormat.DXT1Crunched:
				case TextureFormat.DXT5Crunched:
					MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "Texture Format can't be compressed", "Ok", displayDialogue);
					return false;
			}

			return true;
		}

	}
}
