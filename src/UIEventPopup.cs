/*
 * Shows a one-button or yes/no popup whose text and follow-up action come from the GameManager's
 * popup database. SetUp fills in the texts, switches between the OK button and the YES/NO pair,
 * and subscribes the action to a static event shared by all instances. Each button hides the
 * popup, notifies the GameManager, and then either runs that event or drops it, clearing it both
 * ways. Update handles pad focus and maps cancel and accept presses onto the same button methods.
 * SetUp depends on Start having already found the text components.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIEventPopup : MonoBehaviour
{
    public delegate void buttonEventPopup();
    /// <summary>
    /// Because it is static, a subscribed action outlives the instance and is shared by every
    /// popup. ActionButton and YesButton invoke it and then reset it; NoButton resets it without
    /// running it.
    /// </summary>
    public static event buttonEventPopup actionToTrigger;

    /// <summary>
    /// The object the event system focuses for pad input; SetUp points it at the OK button object
    /// or at YES.
    /// </summary>
    public GameObject defaultButton;

    public GameObject message;
    public GameObject button; //Button is exclusive.. we can't use the = button.. so...

    private GameManager gm;
    private EventSystem eventSystem;

    private Text messageText;
    private Text buttonText;

    public Button OK;
    public Button YES;
    public Button NO;

    private GameObject callerObj;

    /// <summary>
    /// Keys looked up in the popup database to get the message, the button text and the follow-up
    /// action.
    /// </summary>
    public enum TypeEventPopup
    {
        DisconnectedInGame,
        MasterDisconnected,
        NoGameFound,
        FailedToConnect,
        ConnectionLost,
        RoomCreationFail,
        SignInPsn,
        JoinSessionInGame,
        JoinSessionInLoadingScreen,
        MultiplayerRoomFullOrNull,
        LoadFail,
        SaveFail,
        CorruptedFile,
        RemoveCorruptedFile,
        GenericError,
        SignInPsnError,
        JoinInSession,
        UnableToAccesMultiFeatures,
        UpdateRequired,
        AreYouSureQuit,
        AreYouSurMenu,
        AreYouSureRestart
    };

    public enum TypeConfirmation
    {
        OK,
        YESNO
    };

    private TypeConfirmation lastTypeConfirmation;

    /// <summary>
    /// Read from the popup data; only some values have a handler, and each of those belongs to one
    /// confirmation type in SetUp.
    /// </summary>
    public enum TypeActionTrigger
    {
        NONE,
        ForceTitleScreen,
        ActivateMainmenu,
        PS4Dialog,
        ReturnMainMenu,
        QuitApplication,
        RestartChapter
    }

    public bool isActive = false;

    private void Awake()
    {
        gm = MonoSingleton<GameManager>.instance;
    }
    // Use this for initialization
    void Start()
    {
        gm = MonoSingleton<GameManager>.instance;
        eventSystem = gm.GetEventSystemRaw();

        if (message == null)
        {
            // When not assigned in the inspector, the message and button objects are found as
            // children named Message and Button.
            message = transform.FindChild("Message").gameObject;
        }

        if (button == null)
        {
            button = transform.FindChild("Button").gameObject;
        }

        // Takes the first Text in each object's children; SetUp writes into these.
        messageText = message.GetComponentInChildren<Text>();
        buttonText = button.GetComponentInChildren<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive == false)
        {
            return;
        }

        // With a pad, focus returns to the default button whenever nothing is selected; with mouse
        // or keyboard, the selection is cleared every frame.
        if (gm.playerInput.LastInputType == InControl.BindingSourceType.DeviceBindingSource)
        {
            // Sorry but the focused button got disabled so we force...UI is IMPOSSIBLE
            if (eventSystem.currentSelectedGameObject == null)
            {
                eventSystem.SetSelectedGameObject(defaultButton);
            }
        }
        else
        {
            //Does anybody knows why it gets reactivated every frame?
            eventSystem.SetSelectedGameObject(null);
        }

        if (gm.playerInput.MenuCancel.WasPressed)
        {
            // On a one-button popup, cancel confirms it and runs the action; on a yes/no popup it
            // answers no and drops the action.
            if (lastTypeConfirmation == TypeConfirmation.OK)
            {
                ActionButton();
            }
            else
            {
                NoButton();
            }
        }

        // If we only have ok, B button is the same as A button
        if (gm.playerInput.MenuAccept.WasPressed && lastTypeConfirmation == TypeConfirmation.OK)
        {
            // Accept is handled here only for one-button popups. If cancel and accept both arrive
            // in one frame, the first call sets isActive false and the second returns at its
            // guard.
            ActionButton();
        }
    }

    public void ActionButton()
    {
        if (isActive == false)
        {
            return;
        }
        EnableUI(false);
        gm.OnPopupSurpassed();
        isActive = false;

        // Each popup has an external function assigned... if it exist we trigger the event and then we clear it away
        if (actionToTrigger != null)
        {
            // Runs every subscribed handler in the order they were added, then clears the event,
            // which also drops any handler added while the action was running.
            actionToTrigger();
            actionToTrigger = null;
        }
    }

    public void NoButton()
    {
        if (isActive == false)
        {
            return;
        }
        EnableUI(false);
        gm.OnPopupSurpassed();
        isActive = false;

        // Each popup has an external function assigned... if it exist we clear it away without triggering it
        if (actionToTrigger != null)
        {
            actionToTrigger = null;
        }
    }

    public void YesButton()
    {
        if (isActive == false)
        {
            return;
        }
        EnableUI(false);
        gm.OnPopupSurpassed();
        isActive = false;

        // Each popup has an external function assigned... if it exist we trigger the event and then we clear it away
        if (actionToTrigger != null)
        {
            actionToTrigger();
            actionToTrigger = null;
        }
    }

    public void EnableUI(bool enable)
    {
        isActive = enable;

        if (enable)
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(1, true);
        }
        else
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(0, true);
        }
    }

    public void SetUp(TypeEventPopup type, GameObject callerObj, TypeConfirmation typeConfirmation = TypeConfirmation.OK)
    {
        // Stored so that Update knows whether cancel confirms the popup or declines it.
        lastTypeConfirmation = typeConfirmation;

        if (typeConfirmation == TypeConfirmation.OK)
        {
            SetUpOKPopup(type, callerObj);
        }
        else
        {
            SetUpYESNOPopup(type, callerObj);
        }
    }

    void SetUpOKPopup(TypeEventPopup TypePopup, GameObject _callerObj = null)
    {
        // The button object both receives pad focus and shows the database's button label.
        defaultButton = button;

        PopUpDatabase.PopUpMessage dataPopup = gm.popUpDB.GetMessage(TypePopup);

        messageText.text = dataPopup.GetTranslatedMessage();
        buttonText.text = dataPopup.GetTranslatedButtonText();

        YES.gameObject.SetActive(false);
        NO.gameObject.SetActive(false);
        OK.gameObject.SetActive(true);

        // A null caller keeps the previous one, which ActivateMainMenu uses later.
        if (_callerObj != null)
        {
            callerObj = _callerObj;
        }

        // Handlers are added with +=, so calling SetUp again before the popup is answered stacks a
        // second handler, and both run on confirm. Trigger values other than these two subscribe
        // nothing.
        switch (dataPopup.typeActionTrigger)
        {
            case TypeActionTrigger.ForceTitleScreen:
                actionToTrigger += MonoSingleton<GameManager>.instance.ForceGoToTitleScreen;
                break;
            case TypeActionTrigger.ActivateMainmenu:
                actionToTrigger += ActivateMainMenu;
                break;
        }
    }

    void SetUpYESNOPopup(TypeEventPopup TypePopup, GameObject _callerObj = null)
    {
        defaultButton = YES.gameObject;

        PopUpDatabase.PopUpMessage dataPopup = gm.popUpDB.GetMessage(TypePopup);

        messageText.text = dataPopup.GetTranslatedMessage();
        buttonText.text = dataPopup.GetTranslatedButtonText();

        YES.gameObject.SetActive(true);
        NO.gameObject.SetActive(true);
        OK.gameObject.SetActive(false);

        if (_callerObj != null)
        {
            callerObj = _callerObj;
        }

        // Yes/no popups can quit the application, restart the level through LevelState, or return
        // to the title screen; any other trigger value adds no handler.
        switch (dataPopup.typeActionTrigger)
        {
            case TypeActionTrigger.QuitApplication:
                actionToTrigger += Application.Quit;
                break;
            case TypeActionTrigger.RestartChapter:
                actionToTrigger += MonoSingleton<LevelState>.instance.RestartLevel;
                break;
            case TypeActionTrigger.ReturnMainMenu:
                actionToTrigger += ToMainMenu;
                break;
        }
    }

    void ToMainMenu()
    {
        AudioButtonManager.PostAudioButton(AudioButtonManager.AudioButton.Confirm);
        gm.GoToTitleScreen(false, true);
    }

    void ActivateMainMenu()
    {
        // Outside the scene named MainMenu this does nothing; inside it, the caller's UIMainMenu
        // is shown again and the selection is cleared.
        if (MonoSingleton<GARRINOSceneManager>.instance.currentSceneName != "MainMenu")
        {
            return;
        }

        // Posiblemente sea la mejor forma de hacerlo
        callerObj.GetComponent<UIMainMenu>().EnableUI(true);
        eventSystem.SetSelectedGameObject(null);
    }
}
