using UnityEngine;

/// <summary>
/// Added to the marker of an action that runs after another one, pointing back at the earlier
/// action's marker (relatedManager), which holds the link and draws its line.
/// </summary>
public class VRReference_Related : MonoBehaviour
{
    public RelationManager relatedManager;

    public bool CheckSameAction(VRAction action)
    {
        return relatedManager != null && relatedManager.action == action;
    }

    /// <summary>
    /// This marker's action is being removed: the earlier action drops the link.
    /// </summary>
    public void NotifyRemoved()
    {
        if (relatedManager == null)
        {
            return;
        }
        relatedManager.action.RelatedReferenceRemoved(GetComponent<VRAction>());
    }

    /// <summary>
    /// This marker moved: the earlier marker's line to it follows.
    /// </summary>
    public void NotifyMoved()
    {
        if (relatedManager == null)
        {
            return;
        }
        relatedManager.ActualizeRelatedActionLineRenderers();
    }
}
