/*
 * Container for two lists of MergerMaterialObjectsLink. The default constructor starts both lists
 * empty, and the other constructor stores the given list references.
 */
using System.Collections.Generic;

namespace AdvancedMergerToolkit
{
	public class MergerSavedData
	{
		public List<MergerMaterialObjectsLink> materialsLink;

		public List<MergerMaterialObjectsLink> bakedMaterialsLink;

		public MergerSavedData()
		{
			materialsLink = new List<MergerMaterialObjectsLink>();
			bakedMaterialsLink = new List<MergerMaterialObjectsLink>();
		}

		public MergerSavedData(List<MergerMaterialObjectsLink> materialsLink, List<MergerMaterialObjectsLink> bakedMaterialsLink)
		{
			this.materialsLink = materialsLink;
			this.bakedMaterialsLink = bakedMaterialsLink;
		}

		/// <summary>
		/// Appends only data's materialsLink entries; bakedMaterialsLink is unchanged.
		/// </summary>
		public void CombineMaterialsLink(MergerSavedData data)
		{
			materialsLink.AddRange(data.materialsLink);
		}
	}
}
