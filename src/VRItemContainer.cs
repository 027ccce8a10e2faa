using UnityEngine;

/// <summary>
/// Sits on an item button of the editor's panel and holds the item the button selects.
/// </summary>
public class VRItemContainer : MonoBehaviour
{
    public VRItem item;
}
