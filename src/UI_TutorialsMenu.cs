/*
 * Pages through tutorial entries in a menu that returns to the menu that opened it. tutIndex stays
 * between 0 and the last index of panel.actionImages: Next and Prev move it and re-enable the
 * opposite arrow, FillPanel redraws the page and disables any arrow at an end, and the tab inputs
 * only click an arrow when a move is possible. Close restores the caller menu and destroys this
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TutorialsMenu : GameMenu {

    public Button buttonRight,buttonLeft;
    public TutorialPanel panel;

    public int tutIndex = 1;

    
    


    public override void Start()
    {
        base.Start();
        AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.TutorialOpen);
    }

    void Update()
    {
        if (!isActive)
        {
            return;
        }

        // Tab inputs act through simulated button clicks, so keyboard and controller take the same
        // path as a click on the arrows.
        if (gm.playerInput.MenuTabRight.WasPressed &&  tutIndex < panel.actionImages.Length-1)
        {
            GARRINO.SimulateButtonClick(buttonRight, eventSystem);
        }
        if (gm.playerInput.MenuTabLeft.WasPressed && tutIndex > 0)
        {
            GARRINO.SimulateButtonClick(buttonLeft, eventSystem);
        }
        if (gm.playerInput.MenuCancel.WasPressed)
        {
            Close();
        }
    }

    /// <summary>
    /// Sets the index to zero without calling FillPanel, so the page shown does not change until
    /// the next FillPanel.
    /// </summary>
    void Reset()
    {
        tutIndex = 0;
        buttonLeft.interactable = false;
        buttonRight.interactable = true;

    }

    public override void EnableUI(bool isTrue)
    {
        base.EnableUI(isTrue);
        // Disabling clears the selection and makes the left arrow interactable again; enabling
        // resets to the first entry.
        if (!isTrue)
        {
            eventSystem.SetSelectedGameObject(null);
            buttonLeft.interactable = true;
        }
        else
        {
            Reset();
        }
    }

    public void Init(int nTutorial,GameMenu caller = null)
    {
        callerMenu = caller;
        tutIndex = nTutorial;
        FillPanel();
    }

    public void Next()
    {
        if (!isActive)
            return;
        if (tutIndex < panel.actionImages.Length-1)
        {
            tutIndex++;
            buttonLeft.interactable = true;
            FillPanel();
        }
        Debug.Log("Filling n" + tutIndex);
    }

    public void Prev()
    {
        if (!isActive)
            return;

        if (tutIndex > 0)
        {
            tutIndex--;
            buttonRight.interactable = true;
            FillPanel();
        }
        Debug.Log("Filling n" + tutIndex);
    }

    public void Close()
    {
        if (!isActive)
            return;

        EnableUI(false);
        if (callerMenu!= null)
        {
            callerMenu.EnableUI(true);
        }

        // The caller is re-enabled and the global tutorial flag cleared before the object is
        // destroyed; Destroy takes effect at the end of the frame, so the audio call below still
        // runs.
        MonoSingleton<GameManager>.instance.gameTutorialsMenu = false;
        MonoSingleton<GameManager>.instance.BlockEsc();
        Destroy(this.gameObject);
        AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.TutorialClose);


    }

    public void FillPanel()
    {
        int index = tutIndex;
        panel.Fill(index, UITutorials.GetPlayerAction(index), UITutorials.GetPlayerAction(index,true));
       
        if (tutIndex <= 0)
        {
            buttonLeft.interactable = false;
        }
        if (tutIndex >= panel.actionImages.Length - 1)
        {
            buttonRight.interactable = false;
        }
    }
}
