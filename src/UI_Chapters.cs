/*
 * Chapter-select screen that steps through chapters 1 to 13 and shows each chapter's saved stats
 * in a ChapterPanel. On accept it either loads the chapter's scene or hands the scene name to the
 * main menu's matchmaker. Init records the calling menu, and EnableUI crossfades that menu's
 * CanvasGroupTools against this panel's; enabling also jumps to the first unfinished chapter.
 * While isActive, Update turns menu input into simulated button clicks, and Next, Prev, Accept and
 * Back each return early when inactive. After every move FillPanel decides which arrows stay
 * usable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;

public class UI_Chapters : MonoBehaviour
{
    GameManager gm;
    EventSystem eventSystem;
    public GameObject callerObj;
    public bool isActive;
    public ChapterPanel c_panel;

    public Button buttonRight;
    public Button buttonLeft;
    public Button buttonAccept;
    public Button buttonBack;
    public int chapterIndex = 1;

    bool loadOnSelect = true;

    void Awake()
    {
        gm = GameManager.instance;
        eventSystem = gm.GetEventSystemRaw();
    }

    void Reset()
    {
        
    }

	/// <summary>
	/// Must run before EnableUI so the crossfade and the return to the caller have a target. If the
	/// caller lacks CanvasGroupTools, callerObj is cleared, and the later callerObj checks then
	/// skip it.
	/// </summary>
	public void Init(GameObject callerObj_, bool loadOnSelect_ = true)
	{
        PopulateVars();
        loadOnSelect = loadOnSelect_;

        this.callerObj = callerObj_;

        if(callerObj_.GetComponent<CanvasGroupTools>() == null)
        {
            Debug.LogError("canvasgrouptools not found in callerObj");
            callerObj = null;
            return; 
        }
	}

	public void PopulateVars()
	{
        Transform panelTransform = transform.FindChild("PanelChapter");
        c_panel = panelTransform != null ? panelTransform.GetComponent<ChapterPanel>() : null;
 
        if(c_panel == null)
            c_panel = GetComponentInChildren<ChapterPanel>();
       
        chapterIndex = 1;
	}

	/// <summary>
	/// Arrow presses are bounded by 1 and 13 here as well. Cancel and accept are forwarded
	/// unchecked, so they rely on Back and Accept testing isActive.
	/// </summary>
	void Update()
	{
		if(!isActive)
            return;

        if(gm.playerInput.MenuTabRight.WasPressed)
        {
            if(buttonRight.interactable && chapterIndex < 13)
                GARRINO.SimulateButtonClick(buttonRight, eventSystem);
        }

        if(gm.playerInput.MenuTabLeft.WasPressed)
        {
            if(buttonLeft.interactable && chapterIndex > 1)
                GARRINO.SimulateButtonClick(buttonLeft, eventSystem);
        }

        if(gm.playerInput.MenuCancel.WasPressed)
        {
            GARRINO.SimulateButtonClick(buttonBack, eventSystem);
        }

        if(gm.playerInput.MenuAccept.WasPressed)
        {
            GARRINO.SimulateButtonClick(buttonAccept, eventSystem);
        }
	}


    void ResetButtons()
    {
        buttonLeft.interactable = true;
        buttonRight.interactable = true;
    }

    public void EnableUI(bool enable)
    {
        if(isActive == enable)
            return; //Has no change
       
        isActive = enable;

        // Both arrows start enabled so FillPanel only has to disable the ones that apply to the
        // new chapter.
        ResetButtons();

        if(enable)
        {
            ToCurrentChapter();
            if(callerObj)
                callerObj.GetComponent<CanvasGroupTools>().SetDesiredAlpha(0f, true, false, 1f);

            GetComponent<CanvasGroupTools>().SetDesiredAlpha(1f, true, false, 1f);
            FillPanel();
        }

        else
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(0f, true, false, 1f);

            if(callerObj)
                callerObj.GetComponent<CanvasGroupTools>().SetDesiredAlpha(1f, true, false, 1f);

            CancelInvoke();
            eventSystem.SetSelectedGameObject(null);
        }
    }

    public void SetLoadOnSelect(bool b)
    {
        loadOnSelect = b;
    }

    /// <summary>
    /// Next and Prev re-enable only the opposite arrow. FillPanel decides about the arrow in the
    /// direction of travel; for example, moving from 12 to 13 disables the right arrow.
    /// </summary>
    public void Next()
    {
        if(!isActive) return;

        if(chapterIndex < 13)
        {
            chapterIndex++;
            FillPanel();
            buttonLeft.interactable = true;
        }
    }

    public void Prev()
    {
        if(!isActive) return;

        if(chapterIndex > 1)
        {
            chapterIndex--;
            FillPanel();
            buttonRight.interactable = true;
        }
    }

    public void Accept()
    {
        if(!isActive) return;

        // isActive is cleared before loading so Update stops forwarding input while the scene
        // loads.
        if(loadOnSelect)
        {
            isActive = false;
            string targetString = GARRINO.SceneIndexToString(chapterIndex);
            GARRINOSceneManager.instance.LoadScene(targetString, false, true, 0.5f, false, false);
        }
        
        else
        {
            gm.GetMainMenu().matchMaker.SetMultiLevel(GARRINO.SceneIndexToString(chapterIndex));
            if(callerObj)
                callerObj.GetComponent<UIMainMenu>().EnableUI(true);
            EnableUI(false);
            eventSystem.SetSelectedGameObject(null);

        }
    }

    public void Back()
    {
        if(!isActive) return;

        EnableUI(false);

        if(callerObj)
        {
            callerObj.GetComponent<UIMainMenu>().backBlocked = true;
            callerObj.GetComponent<UIMainMenu>().EnableUI(true);
        }
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Returns early, leaving the arrows untouched, when no scene data exists for the chapter's
    /// name. Otherwise the right arrow is disabled when the panel's Fill returns false, when the
    /// database reports no next game position (-1), or at chapter 13. The left arrow is disabled at
    /// chapter 1.
    /// </summary>
    public void FillPanel()
    {
        string targetString = GARRINO.SceneIndexToString(chapterIndex);
        GameData.LevelStats s = gm.data.save.gameStats.GetLevelStats(targetString);
        MySceneData scene = gm.sceneManager.sceneDatabase.GetItemByName(targetString);

        if (scene == null)
            return;
        

        if (!c_panel.Fill(scene, s))
            buttonRight.interactable = false;


        if (gm.sceneManager.sceneDatabase.GetNextGamePosition(scene) == -1)
            buttonRight.interactable = false;

        if(chapterIndex == 1)
            buttonLeft.interactable = false;

        if(chapterIndex == 13)
            buttonRight.interactable = false;
    }

    /// <summary>
    /// Checks chapters 1 to 12 in order. A chapter with no scene data, or one not listed in
    /// gameScenes, selects the chapter before it; a chapter with no stats, or one not completed,
    /// selects itself. Example: with chapters 1 to 3 completed and 4 lacking stats, the result is
    /// 4. If all twelve pass, the index is 13.
    /// </summary>
    public void ToCurrentChapter()
    {
        for (int i = 1; i < 13; i++)
        {
            string targetString = GARRINO.SceneIndexToString(i);

            GameData.LevelStats s = gm.data.save.gameStats.GetLevelStats(targetString);
            MySceneData scene = gm.sceneManager.sceneDatabase.GetItemByName(targetString);

            if (scene == null || !gm.sceneManager.sceneDatabase.gameScenes.Contains(scene.id))
            {
                {
                    chapterIndex = i - 1;
                    return;
                }
            
            }

            if (s == null || !s.completed)
            {
                chapterIndex = i;
                return;
            }
        }

        chapterIndex = 13;
    }
}
