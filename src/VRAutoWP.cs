/*
 * Marks one patrol waypoint of a warrior in the level editor and keeps the warrior's RAIN waypoint
 * set and its WaypointExtension extras list in step with the marker's lifetime. On Awake the
 * marker parents itself to enemiesManager.selectedEnemy. It then either appends a new Waypoint and
 * extras entry, or inserts both at enemiesManager.currentWPIndex and resets that index to -1.
 * OnDestroy removes the same pair. Each frame the marker scrolls the patrol line's texture and,
 * while updateVisuals is set, stretches the line to the item preview.
 */
using UnityEngine;
using System.Collections.Generic;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation.Graph;
using RAIN.Navigation;


public class VRAutoWP : MonoBehaviour {

    private float speed = 1;
    /// <summary>
    /// Decreases by speed per second and wraps at -2, so at speed 1 the texture cycles every 2
    /// seconds.
    /// </summary>
    private float currentOffset =0;

    private bool                updateVisuals;
    public EnemyInstantiator    mainWarrior;
    private WaypointSet         wpSet;
    private WaypointExtension   wpe;
    public Waypoint             currentWaypoint;
    public WaypointExtension.Waypoint_Extras currentWPExtra;
    public LineRenderer lineRendererPatrol;

    private VRManager vr { get { return MonoSingleton<VRManager>.instance; } }

    /// <summary>
    /// The marker's position in the extras list, found by searching for its own entry. It shifts
    /// when earlier waypoints are inserted or removed, and is -1 once the entry is gone.
    /// </summary>
    public int currentWPIndex
    {
        get 
        {
            return wpe.extras.IndexOf(currentWPExtra);
        }
    }

    public void Update () {
        currentOffset -= speed * Time.deltaTime;
        if (currentOffset <= -2) currentOffset = 0;
        lineRendererPatrol.materials[0].SetTextureOffset("_MainTex", new Vector2(currentOffset, 0));

       
        if (updateVisuals)
        {
            UpdateVisuals(vr.itemPreview.transform.position, this.transform.position);
        }
    }

    void Awake()
    {
        // selectedEnemy must be set before this marker is created; LevelExportTools.LoadLevel sets
        // it before summoning waypoints.
        mainWarrior = vr.enemiesManager.selectedEnemy.GetComponent<EnemyInstantiator>(); 
        transform.parent = mainWarrior.transform;

        // Set up new waypoint and new info
        Waypoint _wp = new Waypoint();
        _wp.Position = this.transform.position;
        WaypointExtension.Waypoint_Extras Extra = new WaypointExtension.Waypoint_Extras();
        Extra.waitTime = 0;
        Extra.lookAtRotation = this.transform.rotation;
        Extra.customLookAt = true;

        wpSet = mainWarrior.GetComponent<WaypointRig>().WaypointSet;
        wpe = mainWarrior.GetComponent<WaypointExtension>();

        // The waypoint and its extras entry are added at the same position, so the two lists keep
        // matching indices.
        if (vr.enemiesManager.currentWPIndex == -1)
        {
            wpSet.AddWaypoint(_wp);
            wpe.extras.Add(Extra);
        }
        else
        {
            wpSet.InsertWaypoint(vr.enemiesManager.currentWPIndex, _wp);
            wpe.extras.Insert(vr.enemiesManager.currentWPIndex, Extra);
            // value to default
            vr.enemiesManager.currentWPIndex = -1; // enought to return it to the default value
        }

        currentWaypoint = _wp;
        currentWPExtra = Extra;

        BoxCollider bcol = this.gameObject.AddComponent<BoxCollider>();
        bcol.size = new Vector3(1f, 1.8f, 0.4f);
        bcol.center = new Vector3(0, 1, -0.05f);
        bcol.gameObject.layer = LayerMask.NameToLayer("Water");

        vr.enemiesManager.UpdateRenderers(mainWarrior.gameObject);
    }

    void OnDestroy()
    {
        if (wpe == null || wpSet == null)
        {
            Debug.LogError("Error, wpe or wpSet is null on VRAutoWP");
            return;
        }
        wpSet.RemoveWaypoint(currentWaypoint);
        wpe.extras.Remove(currentWPExtra);

        // Update visuals and Renderers when we destroy a waypoint (Destroy(currentWaypoint.gameObject))
        if (vr != null) // when editor is closing, is null
        {
            vr.enemiesManager.UpdateRenderers(mainWarrior.gameObject);
        }
    }

    public void UpdateFinalVisuals()
    {
        if (!mainWarrior.GetComponent<WaypointRig>().WaypointSet.Waypoints.Contains(currentWaypoint))
        {
            return;
        }

        if (currentWPIndex != vr.enemiesManager.currentWPIndex) // if it's not  the last, then update visuals up to the next one
        {
            updateVisuals = false;
            // The line runs from this marker back to the waypoint one index earlier in the set.
            int aux = mainWarrior.GetComponent<WaypointRig>().WaypointSet.Waypoints.IndexOf(currentWaypoint) - 1;
            UpdateVisuals(this.transform.position, mainWarrior.GetComponent<WaypointRig>().WaypointSet.Waypoints[aux].Position);
        }
        else // if it is the last, then update visuals up to the mouse pos
        {
            updateVisuals = true;
            UpdateVisuals(this.transform.position, vr.itemPreview.transform.position);
        }
    }

    public void UpdateVisuals(Vector3 start, Vector3 end)
    {
        lineRendererPatrol.enabled = true;
        lineRendererPatrol.SetPositions(new[] { end,start});
    }
}
