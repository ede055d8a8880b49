/*
 * Asset describing one merged material: its target name, the shader to use, the texture settings
 * that feed it, and which shaders, materials and keywords it applies to. It also holds output
 * options such as render queue and blend mode. IsValid checks these fields in a fixed order and
 * returns false at the first problem after raising an error dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit
{
	/// <summary>
	/// CreateAssetMenu lets this asset be created from the AdvancedMergerToolkit entry of the
	/// Assets menu.
	/// </summary>
	[CreateAssetMenu(fileName = "Material Settings", menuName = "Assets/AdvancedMergerToolkit/MaterialSettings", order = 1)]
	public class MergerMaterialSettings : ScriptableObject
	{
		public string targetName;
		public List<MergerMaterialTextureSettings> textures;

		public Shader shader;

		public List<string> specificKeywords;
		public List<Shader> specificShaders;
		public List<Material> specificMaterials;
		public List<Material> materialsToIgnore;

		public List<string> shaderVariants;

		public RenderQueue targetRenderQueue = RenderQueue.Geometry;

		public bool useStandardShaderBlendMode = false;
		public MaterialBlendMode targetStandardShaderBlendMode = MaterialBlendMode.Opaque;

		public bool keepTexturesAsReadable = false;

		public bool keepSubstancesInProject = true;


		/// <summary>
		/// Checks run top to bottom: the name, then the texture list and each entry's own
		/// validation, then the shader. After that it looks for null entries in the three object
		/// lists and empty shader variant names. A null texture list fails but an empty one passes,
		/// and null specific, ignore or variant lists are accepted.
		/// </summary>
		public bool IsValid(bool displayDialogue = true)
		{
			if (string.IsNullOrEmpty(targetName))
			{
				MergerFunctions.DisplayErrorDialog(this, "Material Settings", "Target Name can't be null and must be unique", "Ok", displayDialogue);
				return false;
			}

			if (textures == null)
			{
				MergerFunctions.DisplayErrorDialog(this, "Material Settings", "At least one MergerMaterialTextureSettings must be assigned to the Textures list of MergerMaterialSettings", "Ok", displayDialogue);
				return false;
			}

			// Each texture settings asset is validated by its own IsValid, so a failure dialog
			// there names that asset rather than this one.
			foreach (MergerMaterialTextureSettings material in textures)
			{
				if (material == null)
				{
					MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All MergerMaterialTextureSettings fields must be assigned in MergerMaterialSettings", "Ok", displayDialogue);
					return false;
				}

				if (!material.IsValid(displayDialogue))
				{
					return false;
				}
			}

			if (shader == null)
			{
				MergerFunctions.DisplayErrorDialog(this, "Material Settings", "Shader must be assigned", "Ok", true);
				return false;
			}

			if (specificShaders != null)
			{
				foreach (Shader shader in specificShaders)
				{
					if (shader == null)
					{
						MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All shaders must be assigned to Specific Shaders", "Ok", true);
						return false;
					}
				}
			}

			if (specificMaterials != null)
			{
				foreach (Material mat in specificMaterials)
				{
					if (mat == null)
					{
						MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All Materials must be assigned to Specific Materials", "Ok", true);
						return false;
					}
				}
			}

			if (materialsToIgnore != null)
			{
				foreach (Material mat in materialsToIgnore)
				{
					if (mat == null)
					{
						MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All Materials must be assigned to Materials to Ignore", "Ok", true);
						return false;
					}
				}
			}

			if (shaderVariants != null)
			{
				foreach (string str in shaderVariants)
				{
					if (string.IsNullOrEmpty(str))
					{
						MergerFunctions.DisplayErrorDialog(this, "Material Settings", "Shader Variant must not be empty", "Ok", true);
						return false;
					}
				}
			}

			return true;
		}
	}
}
