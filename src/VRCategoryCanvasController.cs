/*
 * Shows a page of items from one subcategory on a fixed set of buttons and lets the user step
 * through them one item at a time with the Left and Right arrows. SetUpItemsFrom fills each button
 * from the item at currentIndex plus the button's slot and hides buttons that have no item. Left
 * is hidden at index 0, and Right is shown only when an item exists at currentIndex + 3.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VRCategoryCanvasController : MonoBehaviour {

    public List<GameObject> buttons;
    public Button Left, Right;
    public Text text;
    public int currentIndex = 0;
    public VRSubCategory subCategory;
    private HashSet<GameObject> hookedButtons = new HashSet<GameObject>();

    public void Awake()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].SetActive(false);
        }
        Left.gameObject.SetActive(false);
        Right.gameObject.SetActive(false);
    }

    public void SetUp(VRSubCategory _subCategory, int from = 0)
    {
        subCategory = _subCategory;

        SetUpItemsFrom(from);
    }

    public void SetUpItemsFrom(int index)
    {
        currentIndex = index;
        VRItem item = subCategory.GetItemByIndex(index);
        if (index == 0)
        {
            Left.gameObject.SetActive(false);
        }
        else
        {
            Left.gameObject.SetActive(true);
        }

        // Example: with 3 buttons and 5 items, index 2 shows items 2 to 4 and hides Right, because
        // no item exists at index 5.
        for (int i = 0; i < buttons.Count; i++)
        {
            item = subCategory.GetItemByIndex(index + i);
            if (item != null)
            {
                SetUpButton(buttons[i], item);
            }
            else
            {
                buttons[i].SetActive(false);
            }
        }
        item = subCategory.GetItemByIndex(index + 3);

        if (item != null)
        {
            Right.gameObject.SetActive(true);
        }
        else
        {
            Right.gameObject.SetActive(false);
        }

        text.text = subCategory.name;
    }

    public void SetUpRight()
    {
        currentIndex++;
        SetUpItemsFrom(currentIndex);
    }

    public void SetUpLeft()
    {
        currentIndex--;
        SetUpItemsFrom(currentIndex);
    }

    public void SetUpButton(GameObject button, VRItem item)
    {
        button.SetActive(true);
        button.GetComponent<VRItemContainer>().item = item;
        button.transform.GetChild(0).GetComponent<Image>().sprite = item.sprite;


        Button btn = button.GetComponent<Button>();

        // Selection runs on PointerUp. The entry is added to the button's trigger list only once.
        if (!hookedButtons.Add(button))
        {
            return;
        }
        // The listener captures only the button and this controller, not the item, so it stays
        // valid when the button is refilled with another item on a later page.
        EventTrigger trigger = btn.gameObject.transform.GetOrAddComponent<EventTrigger>();
        var pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerUp;
        pointerDown.callback.AddListener((BaseEventData) =>

        {
            MonoSingleton<VRManager>.instance.SelectItem(button, this);
        });
        trigger.triggers.Add(pointerDown);
    }

    /// <summary>
    /// Returns the button's slot, or -1 when it is not one of this controller's buttons.
    /// </summary>
    public int GetIndexOfButton(GameObject button)
    {
        if ( buttons.Contains(button))
        {
            return buttons.IndexOf(button);
        }
        else
        {
            return -1;
        }
    }
}
