/*
 * Option enums for material merging; MaterialBlendMode values are written to the Standard shader's
 * _Mode.
 */
using System;

namespace AdvancedMergerToolkit
{
	public enum ETexturePropertyType
	{
		MultiplyByColor,
		MultiplyByFloat,
		LerpToNormalMapDefault
	}

	public enum ETexturePropertyUsageType
	{
		Default
	}

	/// <summary>
	/// Powers of two, so channels combine: r | a = 9.
	/// </summary>
	[Flags]
	public enum ETexturePropertyColorParameter
	{
		r = 1,
		g = 2,
		b = 4,
		a = 8
	}

	public enum EOffsetScaleTargetType
	{
		Default,
		ListOfProperties,
		RefMaterialTextureSettings
	}

	public enum MaterialBlendMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent
	}
}
