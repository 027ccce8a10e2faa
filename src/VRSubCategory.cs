using System;
using System.Collections.Generic;

/// <summary>
/// A row of the editor's item panel: a named group of items inside a category.
/// </summary>
[Serializable]
public class VRSubCategory
{
    public string name;
    public List<VRItem> items = new List<VRItem>();

    /// <summary>
    /// The item with this database id, or null when the row has none.
    /// </summary>
    public VRItem GetItem(int id)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].id == id)
            {
                return items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The item at this place in the row, or null outside the row, which the panel uses to hide
    /// its buttons and arrows.
    /// </summary>
    public VRItem GetItemByIndex(int index)
    {
        if (index < 0 || index >= items.Count)
        {
            return null;
        }
        return items[index];
    }

    /// <summary>
    /// -1 when the item is not in this row.
    /// </summary>
    public int GetItemPosition(VRItem item)
    {
        return items.IndexOf(item);
    }
}
