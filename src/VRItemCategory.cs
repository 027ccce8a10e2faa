using System;
using System.Collections.Generic;

/// <summary>
/// A tool of the level editor (one header button): its subcategories hold the items. VRManager makes
/// one container per category, in database order, to parent the placed props.
/// </summary>
[Serializable]
public class VRItemCategory
{
    public string name;
    public List<VRSubCategory> subCategories = new List<VRSubCategory>();

    /// <summary>
    /// Case-sensitive; the first subcategory with that name, or null.
    /// </summary>
    public VRSubCategory GetSubCategory(string subCategoryName)
    {
        for (int i = 0; i < subCategories.Count; i++)
        {
            if (string.Compare(subCategories[i].name, subCategoryName) == 0)
            {
                return subCategories[i];
            }
        }
        return null;
    }

    /// <summary>
    /// -1 when the subcategory is not in this category.
    /// </summary>
    public int GetSubCategoryPosition(VRSubCategory subCategory)
    {
        return subCategories.IndexOf(subCategory);
    }
}
