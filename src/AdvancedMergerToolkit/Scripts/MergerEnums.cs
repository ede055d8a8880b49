/*
 * Declares the grid types and the merger LOD types as plain enumerations.
 */
namespace AdvancedMergerToolkit
{
	public enum EGridType
	{
		None = 0,
		Divisions,
		FixedSize
	}

	public enum EMergerLodType
	{
		DefaultMerger,
		SpecificObject,
		AmplifyImpostor
	}
}
