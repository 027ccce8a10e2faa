/*
 * While a button's animator is in this state and keyboard control is active, clears the event
 * system's selection from that button once the mouse pointer leaves its rectangle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HighlightedButtonBehaviour : StateMachineBehaviour
{
    Rect buttonRect;
    EventSystem eventSystem;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        eventSystem = GameManager.instance.GetEventSystemRaw();
        // The local rectangle is read once on entry and reused on every update.
        buttonRect = animator.GetComponent<RectTransform>().rect;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (GameManager.instance.controllerType == GameManager.CONTROLLER_TYPE.KEYBOARD)
        {
            Canvas canvas = animator.GetComponentInParent<Canvas>();
            // Overlay canvases need a null camera for the screen-to-local conversion; other modes
            // use the canvas's world camera.
            Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            Vector2 localMouse;
            bool inside = RectTransformUtility.ScreenPointToLocalPointInRectangle(animator.GetComponent<RectTransform>(),
                new Vector2(Input.mousePosition.x, Input.mousePosition.y), cam, out localMouse) &&
                buttonRect.Contains(localMouse);
            // Only a selection held by this button is cleared, so another button's selection is
            // left alone.
            if (!inside &&
                eventSystem.currentSelectedGameObject == animator.gameObject)
                eventSystem.SetSelectedGameObject(null);
        }
    }
}
