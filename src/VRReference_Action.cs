using UnityEngine;

/// <summary>
/// Added to an object that an action uses (the objects a spawn action shows), pointing back at that
/// action. An object used by several actions carries one per action.
/// </summary>
public class VRReference_Action : MonoBehaviour
{
    public VRAction mainAction;

    public bool CheckSameAction(VRAction action)
    {
        return mainAction == action;
    }

    /// <summary>
    /// Called when the object is deleted in the editor: the action drops it and redraws its lines.
    /// </summary>
    public void NotifyRemoved()
    {
        if (mainAction != null)
        {
            mainAction.ActionReferenceRemoved(gameObject);
        }
    }
}
