/*
 * Shows or hides a barrier depending on whether the level's alert state for one playground is
 * ALERT, and checks that state once per second. Start works out the playground number from the
 * area transform's name, forces the barrier off and then starts the polling coroutine. TurnOn and
 * TurnOff change the fade, collider, point light and looping sound together. They act only when
 * isActive actually flips, so repeated polls that see the same state post no further tweens or
 * audio.
 */
using DG.Tweening;
using UnityEngine;

public class LightBarrierAlert : MonoBehaviour
{
    public bool isActive;
    public Transform area;
    /// <summary>
    /// Playground number parsed from the area's name; falls back to 1 when the name is not a usable
    /// number.
    /// </summary>
    private int playgroundId;
    public Light barrierLight;

    private MeshRenderer meshRenderer;
    private BoxCollider boxCollider;

    LevelState levelState;

    void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        boxCollider = GetComponent<BoxCollider>();
    }

    void OnDestroy()
    {
        // Reading .material gives this renderer its own material instance; destroying it here
        // frees that instance along with the object.
        DestroyImmediate(meshRenderer.material);
    }

    // Use this for initialization
    public void Start()
    {
        levelState = LevelState.instance;

        if (area == null)
        {
            // With no area assigned, the parent transform's name supplies the playground number.
            area = transform.parent;
        }
        try
        {
            int tmpid = System.Convert.ToInt32(area.name);
            // Only 1 through 49 are accepted: a name of "12" gives 12, while "0" or "50" logs a
            // warning and uses 1.
            if (tmpid > 0 && tmpid < 50)
            {
                playgroundId = tmpid;
            }
            else
            {
                playgroundId = 1;
                Debug.LogWarning("Playground number (from 1 to 50)!!: " + transform.name);
            }
        }
        catch (System.Exception e)
        {
            // A non-numeric name makes Convert.ToInt32 throw, which also falls back to playground
            // 1.
            Debug.LogWarning(e.ToString());
            Debug.LogWarning("Playground number (from 1 to 50)!!: " + transform.name);
            playgroundId = 1;
        }
        // Forced so the barrier is set hidden even when isActive was already false, since an
        // unforced TurnOff would then do nothing.
        TurnOff(true);

        StartCoroutine(CheckState());
    }

    public System.Collections.IEnumerator CheckState()
    {
        yield return null;
        while (true)
        {
            if (levelState.CheckAlertState(playgroundId, LevelState.PlaygroundInfo.ALERT_STATE.ALERT))
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
            // Poll interval; an alert shows up here at most about one second late.
            yield return new WaitForSeconds(1f);
        }
    }

    protected void TurnOn(bool force = false)
    {
        // force lets callers reapply the on state even when isActive is already true.
        if (!isActive || force)
        {
            isActive = true;
            meshRenderer.material.DOFade(1f, 3f);
            boxCollider.enabled = true;
            barrierLight.GetComponent<PointLightScript>().TurnOn(3f, true);
            AudioManager.instance.PostEvent("ActionEvent/LightBarrier/Loop", gameObject);
        }
    }

    protected void TurnOff(bool force = false)
    {
        // Without force this only runs on a real change, so the Close sound is not posted on every
        // poll.
        if (isActive || force)
        {
            isActive = false;
            meshRenderer.material.DOFade(0f, 3f);
            boxCollider.enabled = false;
            barrierLight.GetComponent<PointLightScript>().TurnOff(3f, true);
            AudioManager.instance.PostEvent("ActionEvent/LightBarrier/Loop", AudioManager.EventAction.Stop, gameObject);
            AudioManager.instance.PostEvent("ActionEvent/LightBarrier/Close", gameObject);
        }
    }
}
