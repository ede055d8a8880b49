namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Default generates the merged materials from the objects; PreBakedData links the objects to the baked data first (MergerGenerator.MaterialMergeWithPreBakedData).
    /// </summary>
    public enum EMergerMaterialType
    {
        /// <summary>
        /// Unity serializes enum fields by their numeric value, so reordering these members changes
        /// what saved components select.
        /// </summary>
        Default,
        PreBakedData
    }
}
