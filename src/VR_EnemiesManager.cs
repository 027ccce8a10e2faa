/*
 * Runs the VR editor's enemy tools: preparing placed enemies, choosing and placing patrol
 * waypoints, and tuning each waypoint's wait time. enemiesState picks the per-frame work:
 * UpdateManually, called from outside, dispatches SETWAYPOINT to the placement preview and SETTIME
 * to wait-time editing, and does nothing in NONE. SelectEditWaypoint, SetNewWaypointState and
 * SetTimeState enter those states, and Reset returns to NONE. Enemies found under VRManager's
 * enemies container can be put to sleep or woken together by switching their data and controller
 * components.
 */
using RAIN.Navigation.Waypoints;
using UnityEngine;

public class VR_EnemiesManager : MonoBehaviour
{
    public ENEMIES_STATE enemiesState;

    public VRItem WarriorWaypoint;
    public VRItem ArcherWaypoint;

    /// <summary>
    /// -1 means new waypoints attach after the last one; any other value is the waypoint being
    /// edited.
    /// </summary>
    public int currentWPIndex = -1;
    public GameObject selectedEnemy;

    public GameObject selectedWP;
    public LineRenderer currentWPVisuals_prev;

    private float currentOffset;
    private float speed = 1f;

    private VRManager Vr { get { return MonoSingleton<VRManager>.instance; } }
    public enum ENEMIES_STATE
    {
        NONE,
        SETWAYPOINT,
        SETTIME
    }
    /// <summary>
    /// Reset touches VRManager and currentWPVisuals_prev, so both must be available when this
    /// component wakes.
    /// </summary>
    void Awake()
    {
        Reset();
    }

    public void UpdateManually()
    {
        switch (enemiesState)
        {
            case ENEMIES_STATE.SETWAYPOINT:
                UpdateNewWaypoint();
                break;
            case ENEMIES_STATE.SETTIME:
                UpdateWaypointTime();
                break;
        }
    }
    /// <summary>
    /// Moves the enemy's last patrol waypoint onto the enemy's current pose and names the waypoint
    /// set after the enemy. It then starts the instantiator and puts its assigned enemy to sleep,
    /// adds a 1 x 1.8 x 0.4 box collider on the "Water" layer, and registers the enemy with
    /// VRManager's AddToDisableInGame.
    /// </summary>
    public void InitEnemyLogics(GameObject enemy)
    {
        EditWaypoint(enemy, enemy.transform.position, enemy.transform.rotation);
    
        EnemyInstantiator ei = enemy.GetComponent<EnemyInstantiator>();
        WaypointSet wps = enemy.GetComponent<WaypointRig>().WaypointSet;
        wps.SetName = enemy.name;
        ei.Start();
        // SleepEnemy reads ei.AssignedEnemy, so it runs after ei.Start().
        SleepEnemy(ei);

        BoxCollider newCollider = enemy.AddComponent<BoxCollider>();
        newCollider.size = new Vector3(1, 1.8f, 0.4f);
        newCollider.center = new Vector3(0, 1, -0.05f);
        newCollider.gameObject.layer = LayerMask.NameToLayer("Water");

        Vr.AddToDisableInGame(enemy);
    }
    public void SelectEnemy(GameObject g)
    {
        // Objects without an EnemyInstantiator are rejected with a logged error, and the previous
        // selection is kept.
        if (g.GetComponent<EnemyInstantiator>() == null)
        {
            Debug.LogError("Error! Trying to SelectEnemy without EnemyInstantiator.");
            return;
        }
        selectedEnemy = g;
    }

    public void Reset()
    {
        Vr.DeselectItem();
        selectedEnemy = null;
        selectedWP = null;
        enemiesState = ENEMIES_STATE.NONE;
        currentWPIndex = -1;
        Vr.PauseEditorInteraction(false);
        currentWPVisuals_prev.enabled = false;
    }

    #region NEW_WAYPOINT

    public void SelectEditWaypoint(GameObject gameObject)
    {
        currentWPIndex = gameObject.GetComponent<VRAutoWP>().currentWPIndex;
        SelectEnemy(gameObject.GetComponent<VRAutoWP>().mainWarrior.gameObject);
        // Picking the final waypoint switches to append mode; for example, with 4 waypoints,
        // picking index 3 sets the index to -1.
        if (currentWPIndex == selectedEnemy.GetComponent<WaypointRig>().WaypointSet.Waypoints.Count - 1)
        {
            currentWPIndex = -1;
        }
        Vr.SelectItem(WarriorWaypoint);
        enemiesState = ENEMIES_STATE.SETWAYPOINT;
    }

    /// <summary>
    /// An index of -1 targets the last waypoint. The position goes on the rig's waypoint and the
    /// rotation and wait time go on the matching extras entry, which is flagged for a custom
    /// look-at.
    /// </summary>
    public void EditWaypoint(GameObject enemy, Vector3 position, Quaternion rotation, int index = -1, float waitTime = 0f, bool setPingPong = true)
    {
        var wpset = enemy.GetComponent<WaypointRig>();

        if(index == -1)
            index = wpset.WaypointSet.Waypoints.Count - 1;

        wpset.WaypointSet.Waypoints[index].Position = position;
        WaypointExtension wp = enemy.GetComponent<WaypointExtension>();
        wp.extras[index].lookAtRotation = rotation;
        wp.extras[index].waitTime = waitTime;
        wp.extras[index].customLookAt = true;
    }

    public void SetNewWaypointState(GameObject go)
    {
        Vr.PauseEditorInteraction(false);
        SelectEnemy(go);
        Vr.SelectItem(WarriorWaypoint);
        enemiesState = ENEMIES_STATE.SETWAYPOINT;
        Vr.hideOverlaytext();
    }

    private void UpdateNewWaypoint()
    {
        bool hit = Vr.UpdateRay(Vr.mainRayLayer);

        // A hold-selection that is still active ends when M0 is released, and the main input is
        // reset.
        if (Vr.selectingItemByHold && Vr._inputM0 && Vr._inputUp)
        {
            Vr.selectingItemByHold = false;
            Vr.ResetMainInput(false);
        }
        
        currentWPVisuals_prev.enabled = true;

        bool place = hit && !Vr.isHittingUI;

        if (place)
        {
            Vr.ShowLevelEdition();
            Vr.UpdateEditorInput(false);

        }
        else
        {
            Vr.HideLevelEdition();
        }

        // Scrolls the preview line's texture; with speed 1 the offset returns to 0 after about two
        // seconds.
        currentOffset -= speed * Time.deltaTime;
        if (currentOffset <= -2.0f)
        {
            currentOffset = 0;
        }

        currentWPVisuals_prev.materials[0].SetTextureOffset("_MainTex", new Vector2(currentOffset, 0));

        Vector3[] preview_pos = new Vector3[2];
        var wpset = selectedEnemy.GetComponent<WaypointRig>().WaypointSet;
        // In append mode the preview links to the last waypoint; otherwise it links to the
        // waypoint before the one being edited.
        if (currentWPIndex == -1)
        {
            preview_pos[0] = Vr.itemPreview.transform.position;
            preview_pos[1] = wpset.Waypoints[wpset.Waypoints.Count -1].Position;
            currentWPVisuals_prev.SetPositions(preview_pos);
        }
        else
        {
            preview_pos[0] = Vr.itemPreview.transform.position;
            preview_pos[1] = wpset.Waypoints[currentWPIndex -1].Position;
            currentWPVisuals_prev.SetPositions(preview_pos);
        }
    }
    #endregion

    #region TIME
    /// <summary>
    /// Pauses editor interaction, shows the wait-time overlay at the waypoint starting at 0.00, and
    /// hides the preview line.
    /// </summary>
    public void SetTimeState(GameObject wp)
    {
        selectedWP = wp;
        enemiesState = ENEMIES_STATE.SETTIME;
        Vr.PauseEditorInteraction(true);
        Vr.setOverlayText("Wait Time: " + "0.00", selectedWP.transform.position, 64);
        currentWPVisuals_prev.enabled = false;
    }

    private void UpdateWaypointTime()
    {
        WaypointExtension.Waypoint_Extras wpExtras = selectedWP.GetComponent<VRAutoWP>().currentWPExtra;

        // L2 lowers and R2 raises the wait time in proportion to frame time; holding R2 at 1 for
        // half a second adds 0.5.
        wpExtras.waitTime -= Time.deltaTime * Vr._inputL2;
        wpExtras.waitTime += Time.deltaTime * Vr._inputR2;
        // With the upper bound equal to the value itself, this clamp only stops the time from
        // dropping below zero.
        wpExtras.waitTime = Mathf.Clamp(wpExtras.waitTime, 0, wpExtras.waitTime);

        Vr.setOverlayText("Wait Time: " + wpExtras.waitTime.ToString("n2"), selectedWP.transform.position, 64);
        // Releasing M0 returns the pad to its default state.
        if (Vr._inputM0 && Vr._inputUp)
        {
            Vr.changePADState(VRManager.INPUT_PAD_STATE.Default_State, false);
        }
    }
    #endregion

    public void UpdateRenderers(GameObject warrior)
    {
        if (warrior.GetComponent<EnemyInstantiator>() == null)
        {
            Debug.LogError("Error! Trying to Update PatrolVisuals without EnemyInstantiator.");
            return;
        }

        // Every child of the warrior is expected to carry a VRAutoWP whose final visuals are
        // refreshed.
        for (int i = 0; i < warrior.transform.childCount; i++)
        {
            GameObject go = warrior.transform.GetChild(i).gameObject;
            VRAutoWP wp_editor = go.GetComponent<VRAutoWP>();
            wp_editor.UpdateFinalVisuals();
        }
    }

    /// <summary>
    /// A null instantiator is ignored. Otherwise the assigned enemy's patrol is refreshed, its data
    /// and controller components are enabled, and the data component's Start is called directly.
    /// </summary>
    public void AwakeEnemy(EnemyInstantiator ei)
    {
        if (ei == null)
            return;

        GameObject enemy = ei.AssignedEnemy;

        ei.ActualizeAssignedEnemyPatrol();
        EnemyDataScript edc = enemy.GetComponent<EnemyDataScript>();
        EnemyController ec = enemy.GetComponent<EnemyController>();

        edc.enabled = true;
        ec.enabled = true;
        edc.Start();
    }
    public void AwakeAllEnemies()
    {
        // Children of the enemies container without an EnemyInstantiator give null, which
        // AwakeEnemy skips.
        Transform parent = Vr.containers.GetChild((int)VRManager.CATEGORY_CONTAINERS.ENEMIES);
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            EnemyInstantiator ei = child.GetComponent<EnemyInstantiator>();
            AwakeEnemy(ei);
        }
    }
    /// <summary>
    /// Only disables the enemy's data and controller components; the patrol is left as it is.
    /// </summary>
    public void SleepEnemy(EnemyInstantiator ei)
    {
        if (ei == null)
            return;

        GameObject enemy = ei.AssignedEnemy;
        EnemyDataScript edc = enemy.GetComponent<EnemyDataScript>();
        EnemyController ec = enemy.GetComponent<EnemyController>();

        edc.enabled = false;
        ec.enabled = false;
    }
    public void SleepAllEnemies()
    {
        // Children without an EnemyInstantiator give null, which SleepEnemy skips.
        Transform parent = Vr.containers.GetChild((int)VRManager.CATEGORY_CONTAINERS.ENEMIES);
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            EnemyInstantiator ei = child.GetComponent<EnemyInstantiator>();
            SleepEnemy(ei);
        }
    }
}
