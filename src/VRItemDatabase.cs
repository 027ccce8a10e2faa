using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every prop the level editor offers, grouped in categories and subcategories. Positions in Data
/// are the tool ids of the editor's header buttons and the child index of each category's
/// container.
/// </summary>
public class VRItemDatabase : ScriptableObject
{
    public List<VRItemCategory> Data = new List<VRItemCategory>();

    /// <summary>
    /// -1 for null or for a category that is not in the database, which the editor reads as "no
    /// tool selected".
    /// </summary>
    public int GetCategoryPosition(VRItemCategory category)
    {
        if (category == null)
        {
            return -1;
        }
        return Data.IndexOf(category);
    }

    /// <summary>
    /// Null outside 0..Data.Count-1, so SelectTool(-1) closes the item panel.
    /// </summary>
    public VRItemCategory GetCategory(int position)
    {
        if (position < 0 || position >= Data.Count)
        {
            return null;
        }
        return Data[position];
    }

    /// <summary>
    /// Case-sensitive; the first category with that name, or null.
    /// </summary>
    public VRItemCategory GetCategory(string categoryName)
    {
        for (int i = 0; i < Data.Count; i++)
        {
            if (string.Compare(Data[i].name, categoryName) == 0)
            {
                return Data[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Searches every subcategory of every category; null when no item has that id.
    /// </summary>
    public VRItem GetItem(int id)
    {
        for (int i = 0; i < Data.Count; i++)
        {
            for (int j = 0; j < Data[i].subCategories.Count; j++)
            {
                VRItem item = Data[i].subCategories[j].GetItem(id);
                if (item != null)
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The player's spawn item, the first one whose characterType is ARAGAMI; null when none.
    /// </summary>
    public VRItem GetAragami()
    {
        for (int i = 0; i < Data.Count; i++)
        {
            for (int j = 0; j < Data[i].subCategories.Count; j++)
            {
                List<VRItem> items = Data[i].subCategories[j].items;
                for (int k = 0; k < items.Count; k++)
                {
                    if (items[k].characterType == VRItem.CHARACTER_TYPE.ARAGAMI)
                    {
                        return items[k];
                    }
                }
            }
        }
        return null;
    }
}
