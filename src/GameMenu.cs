using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Base for menus: isActive plus a CanvasGroupTools fade. Subclasses that override Awake must call
/// base so gm and eventSystem are set.
/// </summary>
public class GameMenu : MonoBehaviour
{
    protected GameManager gm;
    protected EventSystem eventSystem;

    public bool isActive = false;
    protected CanvasGroupTools canvasGroupTools;

    public GameMenu callerMenu;

    public virtual void Awake()// Is virtual so children can call
    {
        gm = MonoSingleton<GameManager>.instance;
        eventSystem = gm.GetEventSystemRaw();
    }

    public virtual void Start()
    {
        if (canvasGroupTools == null)
        {
            canvasGroupTools = GetComponent<CanvasGroupTools>();
        }
    }

    /// <summary>
    /// A pad needs a focused button to navigate, so button gets the focus when none has it; when the
    /// input changes to mouse or keyboard the focus is cleared.
    /// </summary>
    protected void KeepPadFocus(GameObject button)
    {
        if (gm.playerInput.LastInputType == InControl.BindingSourceType.DeviceBindingSource)
        {
            if (eventSystem.currentSelectedGameObject == null)
            {
                eventSystem.SetSelectedGameObject(button);
            }
        }
        else if (gm.deviceChanged)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }

    public virtual void EnableUI(bool isTrue)
    {
        isActive = isTrue;

        // Idk why but sometimes fails so lets double check it
        if (canvasGroupTools == null)
        {
            canvasGroupTools = GetComponent<CanvasGroupTools>();
        }

        // Without a CanvasGroupTools, only isActive changes.
        if (canvasGroupTools == null)
        {
            return;
        }

        if (isTrue)
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(1, true);
        }
        else
        {
            GetComponent<CanvasGroupTools>().SetDesiredAlpha(0, true);
        }
    }
}
