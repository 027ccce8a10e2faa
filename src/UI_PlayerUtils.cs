/*
 * Switches an ObjectiveUI marker between following the player and pointing at a death location,
 * showing the child named "Skull" only in death mode. SetUp must run first because it fills both
 * targets and the ObjectiveUI reference, then starts in alive mode.
 */
using UnityEngine;

public class UI_PlayerUtils : MonoBehaviour
{
    public Transform player;
    public Transform deathTransform;
    public ObjectiveUI ui;

    GameObject skull;

	public void SetUp(Transform p, Transform d)
    {
        player = p;
        deathTransform = d;
        ui = GetComponent<ObjectiveUI>();
        GetSkull();
        SetAliveMode();  
    }

    public GameObject GetSkull()
    {
        if (!skull)
            skull = transform.FindChild("Skull").gameObject;

        return skull;
    }

    public void SetDeathMode()
    {
        ui.target = deathTransform;

        GameObject skullObj = GetSkull();

        if (skullObj == null)
            return;

        skullObj.SetActive(true);
    }

    public void SetAliveMode()
    {
        ui.target = player;

        GameObject skullObj = GetSkull();

        if (skullObj == null)
            return;

        skullObj.SetActive(false);
    }
}
