/*
 * Builds and drives the scrolling list of subcategory rows for one VRItemCategory, with keyboard
 * and gamepad-style navigation between buttons. InitCategory clears the old rows, spawns one
 * prefab per subcategory stacked top to bottom, picks the selected row and button, and may scroll
 * to it. The Select*Button and Select*SubCategory methods move the EventSystem selection within a
 * row or between rows, and can forward the chosen button to VRManager. Update keeps a selection
 * alive only while the last input came from a device binding, and clears it otherwise. AutoScroll
 * moves the content so the selected row stays inside the viewport.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class VRSubCategoriesController : MonoBehaviour {

    private GameManager gm;
    private VRManager vr;

    public RectTransform viewport;

    public VRItemCategory currentCategory;
    public VRCategoryCanvasController selectedSubCategory;
    public List<GameObject> allSubCategories;

    public Text categoryName;
    public GameObject subCategoriesTransform;
    public GameObject SubCategoryPrefab;

    void Awake()
    {
        gm = MonoSingleton<GameManager>.instance;
        vr = MonoSingleton<VRManager>.instance;

        // Init runs from Awake, so categoryName must already be assigned when the component wakes.
        Init();
    }

    /// <summary>
    /// Returns the controller to an empty state: destroys every row spawned earlier, forgets the
    /// category and selected row, and blanks the title. InitCategory calls it first so rows never
    /// pile up across categories.
    /// </summary>
    public void Init()
    {
        if (allSubCategories == null)
            allSubCategories = new List<GameObject>();

        currentCategory = null;
        selectedSubCategory = null;

        for (int i = 0; i < allSubCategories.Count; i++)
        {
            Destroy(allSubCategories[i]);
        }
        allSubCategories.Clear();
        categoryName.text = string.Empty;
    }
    public void InitCategory(VRItemCategory itemCategory, bool autoSelectFirstItem = true, VRPropInfoContainer autoSelectProp = null)
    {
        Init();
        currentCategory = itemCategory;
        categoryName.text = itemCategory.name;

        // Every row uses the prefab's height, so the content height is row count times that
        // height; for example 5 rows of 40 units give 200.
        float height = SubCategoryPrefab.GetComponent<RectTransform>().rect.height;

        RectTransform rt = subCategoriesTransform.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(0, currentCategory.subCategories.Count * height);

        int itemIndex = 0;
        for (int i = 0; i < currentCategory.subCategories.Count; i++)
        {
            VRSubCategory subCat = currentCategory.subCategories[i];
            GameObject newEntry = Instantiate(SubCategoryPrefab);
            VRCategoryCanvasController controller = newEntry.GetComponent<VRCategoryCanvasController>();
            // Reset per row so only the row holding autoSelectProp opens at that prop's item
            // position; every other row starts at item 0.
            itemIndex = 0;
            if(autoSelectProp != null)
            {
                if (autoSelectProp.subCategory == subCat)
                {
                    itemIndex = subCat.GetItemPosition(autoSelectProp.item);
                    SelectSubCategory(controller);
                }
            }

            controller.SetUp(subCat, itemIndex);
            allSubCategories.Add(newEntry);

            RectTransform entryRT = newEntry.GetComponent<RectTransform>();
            entryRT.SetParent(rt);
            entryRT.localPosition = Vector3.zero;

            // Rows hang downward from the content's top edge: with height 40, row 2 spans from
            // -120 to -80.
            entryRT.offsetMin = new Vector2(0f, - height * (i + 1));
            entryRT.offsetMax = new Vector2(0f, - height * i);
        }
		
        if(allSubCategories.Count > 0)
        {
            // With no matching autoSelectProp the first row becomes the selected one.
            if (selectedSubCategory == null)
                SelectSubCategory(allSubCategories[0].GetComponent<VRCategoryCanvasController>());
            if (selectedSubCategory.buttons.Count > 0)
                SelectNewButton(selectedSubCategory.buttons[0], autoSelectFirstItem);
            if (autoSelectProp != null)
                AutoScroll();
        }
    }
    void SelectSubCategory(VRCategoryCanvasController subCategory)
    {
        selectedSubCategory = subCategory;
    }

    void Update()
    {
        if (currentCategory == null)
            return;

        if (allSubCategories.Count <= 0)
            return;
        
        // With device input, an empty EventSystem selection is refilled with the first button of
        // the selected row, or of the first row if none is selected; with any other input type the
        // selection is cleared every frame.
        if (gm.playerInput.LastInputType == InControl.BindingSourceType.DeviceBindingSource)
        {
            if (gm.GetEventSystemRaw().currentSelectedGameObject == null)
            {
                if (selectedSubCategory == null)
                    SelectSubCategory(allSubCategories[0].GetComponent<VRCategoryCanvasController>());
                if (selectedSubCategory.buttons.Count > 0)
                    SelectNewButton(selectedSubCategory.buttons[0].gameObject);
            }
        }
        else
        {
            gm.GetEventSystemRaw().SetSelectedGameObject(null);
        }
    }
    /// <summary>
    /// Moves UI focus to button and, when autoSelectItem is true and VRManager already has an item
    /// selected, passes the new selection and the selected row to VRManager.SelectItem.
    /// </summary>
    public void SelectNewButton(GameObject button, bool autoSelectItem = true)
    {
        gm.GetEventSystemRaw().SetSelectedGameObject(button);
        if (autoSelectItem)
        {
            if (vr.itemSelected != null)
            {
                vr.SelectItem(gm.GetEventSystemRaw().currentSelectedGameObject, selectedSubCategory);
            }
        }
    }
    public void SelectLeftButton(bool autoSelectItem = true)
    {
        if (selectedSubCategory == null)
            return;
        int index = selectedSubCategory.GetIndexOfButton(gm.GetEventSystemRaw().currentSelectedGameObject);
        var buttons = selectedSubCategory.buttons;
        // At the left edge the row pages through SetUpLeft when its Left control is visible, and
        // focus stays on the first slot; with Left hidden nothing happens.
        if (index == 0)
        {
            if (selectedSubCategory.Left.gameObject.activeInHierarchy)
            {
                selectedSubCategory.SetUpLeft();
                // autoSelectItem is not forwarded here, so paging always uses the default of true.
                SelectNewButton(buttons[0]);
            }
        }
        else
        {
            SelectNewButton(selectedSubCategory.buttons[index - 1].gameObject, autoSelectItem);
        }
    }
    public void SelectRightButton(bool autoSelectItem = true)
    {
        if (selectedSubCategory == null)
            return;
        int index = selectedSubCategory.GetIndexOfButton(gm.GetEventSystemRaw().currentSelectedGameObject);
        var buttons = selectedSubCategory.buttons;
        // Index 2 is treated as the rightmost slot: there the row pages through SetUpRight when
        // Right is visible and focus stays on slot 2.
        if (index == 2)
        {
            if (selectedSubCategory.Right.gameObject.activeInHierarchy)
            {
                selectedSubCategory.SetUpRight();
                SelectNewButton(buttons[2]);
            }
        }
        else
        {
            // A hidden next button blocks the move, so focus cannot land on an empty slot.
            if(buttons[index+1].activeInHierarchy)
                SelectNewButton(selectedSubCategory.buttons[index + 1].gameObject, autoSelectItem);
        }
    }
    public void SelectDownSubCategory(bool autoSelectItem = true)
    {
        if (selectedSubCategory == null)
            return;
        int index = currentCategory.GetSubCategoryPosition(selectedSubCategory.subCategory);
        // Nothing happens on the last row.
        if (index == currentCategory.subCategories.Count - 1)
            return;
        int indexButton = selectedSubCategory.GetIndexOfButton(gm.GetEventSystemRaw().currentSelectedGameObject);
        var newSubCategory = allSubCategories[index + 1].GetComponent<VRCategoryCanvasController>();
        // Searches leftward from the current column for the first active button in the row below;
        // for example from column 2, if only column 0 is active there, focus lands on column 0. If
        // none is active the selection stays where it was, but AutoScroll still runs.
        for (int i = indexButton; i >= 0; i--)
        {
            if (newSubCategory.buttons[i].activeInHierarchy)
            {
                SelectNewButton(newSubCategory.buttons[i], autoSelectItem);
                SelectSubCategory(newSubCategory);
                break;
            }
        }
        AutoScroll();
    }
    public void SelectUpSubCategory(bool autoSelectItem = true)
    {
        if (currentCategory == null)
            return;
        // Nothing happens on the first row.
        int index = currentCategory.GetSubCategoryPosition(selectedSubCategory.subCategory);
        if (index == 0)
            return;
        int indexButton = selectedSubCategory.GetIndexOfButton(gm.GetEventSystemRaw().currentSelectedGameObject);
        var newSubCategory = allSubCategories[index - 1].GetComponent<VRCategoryCanvasController>();
        // Same leftward search as SelectDownSubCategory, applied to the row above.
        for (int i = indexButton; i >= 0; i--)
        {
            if(newSubCategory.buttons[i].activeInHierarchy)
            {
                SelectNewButton(newSubCategory.buttons[i], autoSelectItem);
                SelectSubCategory(newSubCategory);
                break;
            }
        }
        AutoScroll();
    }
    /// <summary>
    /// Scrolls the content so the selected row is visible. Rows after index 5 add one extra row
    /// height of offset. Example: height 50, viewport 300, index 7 gives position 400 and max
    /// position 150; if the content's y is below 150 it is set to 150. Otherwise, if y is above the
    /// row's own position, it is moved back up to that position.
    /// </summary>
    public void AutoScroll()
    {
        if (selectedSubCategory == null)
            return;
        int index = currentCategory.GetSubCategoryPosition(selectedSubCategory.subCategory);
        float height = SubCategoryPrefab.GetComponent<RectTransform>().rect.height;
        int titleOffset = 0;
        if (index > 5)
            titleOffset++;
        float viewportHeight = viewport.rect.height;
        float currentCategoryPos = (index + titleOffset) * height;
        float currentCategoryMaxPos = currentCategoryPos - viewportHeight + height;

        RectTransform rt = subCategoriesTransform.GetComponent<RectTransform>();

        if ((int)currentCategoryPos >= (int)viewportHeight && (int)rt.localPosition.y < (int)currentCategoryMaxPos)
        {
            Vector3 pos = rt.localPosition;
            pos.y = currentCategoryMaxPos;
            rt.localPosition = pos;
        }
        else if((int)rt.localPosition.y > (int)currentCategoryPos)
        {
            Vector3 pos = rt.localPosition;
            pos.y = currentCategoryPos;
            rt.localPosition = pos;
        }
    }
}
