/*
 * Maintains the on-screen markers for the current objective, collectible scrolls, shrines and
 * players. Each marker is an instantiated prefab parented under the GameManager's objective UI
 * root, and each kind is kept in its own list. SetObjective clears the previous objective through
 * ClearObjective, loads the new entry from the database and creates one marker per target,
 * expanding light hazards into their generators. ShowObjective then, after a delay, posts the
 * translated text, pulses the markers and can pan the camera to the nearest one. Shrine and player
 * markers are deduplicated by target, and every lookup or removal compares each marker's
 * ObjectiveUI target.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveManager : MonoSingleton<ObjectiveManager>
{
    /// <summary>
    /// Source of objective entries; Awake and ClearObjective fall back to its DEFAULT entry.
    /// </summary>
    public ObjectiveDatabase objectiveDatabase;
    /// <summary>
    /// Entry currently shown; ShowObjectiveCoroutine reads its text only when its delay ends, so a
    /// SetObjective in between changes what a pending show displays.
    /// </summary>
    public ObjectiveDatabase.ObjectiveData objectiveData;
    /// <summary>
    /// Markers for the current objective's targets; replaced wholesale by each SetObjective and
    /// searched by GetClosestObjective.
    /// </summary>
    public List<GameObject> objectiveUIs;
    /// <summary>
    /// Scroll, shrine and player markers persist across objective changes, because ClearObjective
    /// only destroys entries of objectiveUIs.
    /// </summary>
    public List<GameObject> scrollUIs;
    public List<GameObject> shrineUIs;
    public List<GameObject> playerUIs;

    /// <summary>
    /// Each prefab must carry an ObjectiveUI component; the player prefab also needs UI_PlayerUtils
    /// and CanvasGroupTools, which the player methods fetch from it.
    /// </summary>
    public GameObject uiobjectivePrefab;
    public GameObject uiscrollPrefab;
    public GameObject uishrinePrefab;
    public GameObject uiplayerPrefab;

    /// <summary>
    /// Trigger replayed by ResetObjective; ClearObjective, and therefore every SetObjective, sets
    /// it to null, so a caller must assign it after setting the objective.
    /// </summary>
    public TriggerSetObjective lastObjectiveTrigger;

    public string currentObjective = string.Empty;

    /// <summary>
    /// Runs the singleton registration first; an instance that is not the registered one returns
    /// before creating the lists, so only the registered instance holds markers.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (instance != this)
            return;

        if (objectiveDatabase == null)
            Debug.LogError("Objective Database not assigned!");

        // Starts on the DEFAULT entry so a ShowObjective before any SetObjective still has text to
        // post.
        objectiveData = objectiveDatabase.GetObjective(ObjectiveDatabase.ObjectiveID.DEFAULT);
        objectiveUIs = new List<GameObject>();
        scrollUIs = new List<GameObject>();
        shrineUIs = new List<GameObject>();
        playerUIs = new List<GameObject>();
    }

    /// <summary>
    /// Destroys the current objective markers at once, empties every marker list and forgets the
    /// last trigger, leaving the manager ready for fresh registrations.
    /// </summary>
    public void ClearMemory()
    {
        foreach (var go in objectiveUIs)
        {
            DestroyImmediate(go);
        }

        objectiveUIs.Clear();
        scrollUIs.Clear();
        shrineUIs.Clear();
        playerUIs.Clear();
        
        lastObjectiveTrigger = null;
    }

    /// <summary>
    /// Destroys every marker in all four lists and then releases the lists; the null checks make a
    /// repeated call skip lists already released.
    /// </summary>
    public override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();
        if (objectiveUIs != null)
        {
            for (int i = 0; i < objectiveUIs.Count; i++)
            {
                DestroyImmediate(objectiveUIs[i]);
            }
            objectiveUIs.Clear();
            objectiveUIs = null;
        }

        if (scrollUIs != null)
        {
            for (int i = 0; i < scrollUIs.Count; i++)
            {
                DestroyImmediate(scrollUIs[i]);
            }
            scrollUIs.Clear();
            scrollUIs = null;
        }

        if (shrineUIs != null)
        {
            for (int i = 0; i < shrineUIs.Count; i++)
            {
                DestroyImmediate(shrineUIs[i]);
            }
            shrineUIs.Clear();
            shrineUIs = null;
        }

        if (playerUIs != null)
        {
            for (int i = 0; i < playerUIs.Count; i++)
            {
                DestroyImmediate(playerUIs[i]);
            }
            playerUIs.Clear();
            playerUIs = null;
        }
    }

    /// <summary>
    /// Replaces the current objective: ClearObjective destroys the old markers and resets to
    /// DEFAULT, then the requested entry is loaded and each target gets a marker through
    /// ProcessTarget. With showNow the text and markers appear with zero delay and without
    /// unlockables.
    /// </summary>
    public void SetObjective(ObjectiveDatabase.ObjectiveID objectiveId, List<Transform> targets, bool showNow = false, bool isSticky = false, bool cameraFocus = true)
    {
        ClearObjective();
        objectiveData = objectiveDatabase.GetObjective(objectiveId);

        foreach (Transform t in targets)
        {
            ProcessTarget(t, isSticky);
        }

        if (showNow)
            ShowObjective(0.0f, false, cameraFocus);

    }

    /// <summary>
    /// Single-target form of the overload above, with the same clearing, loading and optional
    /// immediate show.
    /// </summary>
    public void SetObjective(ObjectiveDatabase.ObjectiveID objectiveId, Transform target, bool showNow = false, bool isSticky = false, bool cameraFocus = true)
    {
        ClearObjective();
        objectiveData = objectiveDatabase.GetObjective(objectiveId);

        ProcessTarget(target, isSticky);
        
        if (showNow)
            ShowObjective(0.0f, false, cameraFocus);
    }

    /// <summary>
    /// Switches to death mode every player marker whose UI_PlayerUtils player is t; entries already
    /// destroyed are skipped.
    /// </summary>
    public void OnPlayerDead(Transform t, bool isSticky = false)
    {
        foreach (GameObject ui in playerUIs)
        {
            if (ui == null)
                continue;

            if (ui.GetComponent<UI_PlayerUtils>().player != t)
                continue;

            ui.GetComponent<UI_PlayerUtils>().SetDeathMode();
        }
    }

    /// <summary>
    /// Counterpart of OnPlayerDead that restores alive mode on the markers bound to t.
    /// </summary>
    public void OnPlayerRes(Transform t)
    {
        foreach (GameObject ui in playerUIs)
        {
            if (ui == null)
                continue;

            if (ui.GetComponent<UI_PlayerUtils>().player != t)
                continue;

            ui.GetComponent<UI_PlayerUtils>().SetAliveMode();
        }
    }

    /// <summary>
    /// Fades every live player marker toward alpha 1 when show is true and toward 0 otherwise,
    /// through CanvasGroupTools.
    /// </summary>
    public void ShowPlayerUIs(bool show)
    {
        foreach (GameObject ui in playerUIs)
        {
            if (ui == null)
                continue;

            float desiredA = 0.0f;
            if (show)
                desiredA = 1.0f;

            ui.GetComponent<CanvasGroupTools>().SetDesiredAlpha(desiredA, true, false, 1.0f);
        }
    }

    /// <summary>
    /// The truth test skips entries Unity has already destroyed; the survivors are destroyed at
    /// once and then the list is emptied.
    /// </summary>
    public void RemoveAllPlayerUIs()
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i])
                DestroyImmediate(playerUIs[i]);
        }

        playerUIs.Clear();
    }

    /// <summary>
    /// Replays the remembered trigger's objectives; when no trigger was stored since the last
    /// clear, nothing happens.
    /// </summary>
    public void ResetObjective()
    {
        if (lastObjectiveTrigger != null)
        {
            lastObjectiveTrigger.SendObjectives(true);
        }
    }

    /// <summary>
    /// A LightHazard target gets no marker of its own: an inactive one adds nothing, an active one
    /// has each generator processed in turn, and a generator that is itself a LightHazard is
    /// expanded the same way. The recursive calls pass no isSticky, so generator markers use the
    /// false default.
    /// </summary>
    void ProcessTarget(Transform t, bool isSticky = false)
    {
        if (t.GetComponent<LightHazard>() != null)
        {
            if (!t.GetComponent<LightHazard>().isActive)
                return;

            foreach (var generator in t.GetComponent<LightHazard>().generators)
            {
                ProcessTarget(generator.transform);
            }

            return;
        }

        // Any other target gets one objective marker, parented without keeping its world position
        // and aimed at the target with a zero offset.
        GameObject ui = Instantiate(uiobjectivePrefab);
        ui.transform.SetParent(MonoSingleton<GameManager>.instance.GetUIObjectives().transform, false);
        ui.GetComponent<ObjectiveUI>().SetTarget(t, Vector3.zero, isSticky);
        objectiveUIs.Add(ui);
    }

    /// <summary>
    /// Handle to the pending show, kept so a new ShowObjective can stop the previous one instead of
    /// running both.
    /// </summary>
    private Coroutine showObjectiveCoroutine;

    /// <summary>
    /// Only the latest call's delay counts: calling with delay 3 and then with delay 1 produces a
    /// single show, one second after the second call.
    /// </summary>
    public void ShowObjective(float delay, bool showUnlockables, bool cameraFocus = true)
    {
        if (showObjectiveCoroutine != null)
        {
            StopCoroutine(showObjectiveCoroutine);
        }
        showObjectiveCoroutine = StartCoroutine(ShowObjectiveCoroutine(delay, showUnlockables, cameraFocus));
    }

    /// <summary>
    /// After the delay it posts the text at top left, pulses each live objective marker, points the
    /// camera at the closest marker when cameraFocus is set, pulses scroll markers only when
    /// showUnlockables is set and CROW_UNLOCKABLES is unlocked, and always pulses shrine markers.
    /// </summary>
    IEnumerator ShowObjectiveCoroutine(float delay, bool showUnlockables, bool cameraFocus)
    {
        yield return new WaitForSeconds(delay);

        // Text is taken from objectiveData as it stands when the delay ends, not when
        // ShowObjective was called.
        string objectiveTextTranslated = objectiveData.GetTranslatedText();

        MonoSingleton<GameManager>.instance.GetEventMessageUI().TriggerMessage(UIEventMessage.EVENT_POSITION.TOP_LEFT, objectiveTextTranslated , 5.0f);
        
        foreach (var ui in objectiveUIs)
        {
            if (ui == null)
                continue;

            ObjectiveUI obj = ui.GetComponent<ObjectiveUI>();
            obj.ShowObjective(5.0f);
        }

        // The closest marker is chosen by distTarget; the camera looks at its target position plus
        // the marker's offset.
        ObjectiveUI closestObj = GetClosestObjective();
        if (closestObj != null && cameraFocus)
        {
            CameraController cc = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<CameraController>();
            cc.SetLookAtTarget(closestObj.target.position + closestObj.offset, false, 1.5f, true, -1f, 0.0f, Ease.InQuad, Ease.OutQuad);
        }

        if (showUnlockables)
        {
            if (MonoSingleton<GameData>.instance.gameSkillTree.IsUnlocked(SkillData.SkillID.CROW_UNLOCKABLES))
            {
                foreach (var ui in scrollUIs)
                {
                    if (ui != null)
                        ui.GetComponent<ObjectiveUI>().ShowObjective(5.0f);
                }
            }
        }

        // Shrine markers are pulsed whatever showUnlockables says.
        foreach (var ui in shrineUIs)
        {
            if (ui != null)
                ui.GetComponent<ObjectiveUI>().ShowObjective(5.0f);
        }
    }

    /// <summary>
    /// Pulses the objective markers alone, with no text, camera move or delay.
    /// </summary>
    public void ShowObjectiveUIs()
    {
        foreach (var ui in objectiveUIs)
        {
            if (ui != null)
                ui.GetComponent<ObjectiveUI>().ShowObjective(5.0f);
        }
    }

    /// <summary>
    /// Passes the visibility to each objective marker that has an ObjectiveUI component.
    /// </summary>
    public void SetVisibility(bool isVisible)
    {
        for (int i = 0; i < objectiveUIs.Count; i++)
        {
            ObjectiveUI ui = objectiveUIs[i].GetComponent<ObjectiveUI>();
            if (ui != null)
                ui.SetVisibility(isVisible, false);
        }
    }

    /// <summary>
    /// Scroll markers are not deduplicated: adding the same target twice yields two markers, and
    /// RemoveScrollUI then removes only the first.
    /// </summary>
    public void AddScrollUI(Transform target)
    {
        GameObject ui = Instantiate(uiscrollPrefab);
        ui.transform.SetParent(MonoSingleton<GameManager>.instance.GetUIObjectives().transform, false);
        ui.GetComponent<ObjectiveUI>().SetTarget(target, Vector3.zero, false);
        scrollUIs.Add(ui);
    }

    /// <summary>
    /// Adds at most one shrine marker per target; Shrine.ResetShrine calls this on every reset, so
    /// the check keeps repeated resets from stacking markers.
    /// </summary>
    public void AddShrineUI(Transform target)
    {
        if (FindShrineUI(target) != null)
            return;

        GameObject ui = Instantiate(uishrinePrefab);
        ui.transform.SetParent(MonoSingleton<GameManager>.instance.GetUIObjectives().transform, false);
        ui.GetComponent<ObjectiveUI>().SetTarget(target, Vector3.zero, false);
        shrineUIs.Add(ui);
    }

    /// <summary>
    /// At most one player marker per target; it is sticky, and UI_PlayerUtils records the player
    /// and its death transform for OnPlayerDead and OnPlayerRes.
    /// </summary>
    public void AddPlayerUI(Transform target, Transform deathT)
    {
        if (FindPlayerUI(target) != null)
            return;

        GameObject ui = Instantiate(uiplayerPrefab);
        ui.transform.SetParent(MonoSingleton<GameManager>.instance.GetUIObjectives().transform, false);
        ui.GetComponent<ObjectiveUI>().SetTarget(target, Vector3.zero, true);
        ui.GetComponent<UI_PlayerUtils>().SetUp(target, deathT);
        playerUIs.Add(ui);
    }

    /// <summary>
    /// Returns the first shrine marker whose target matches, or null; the empty check gives the
    /// same result the loop would.
    /// </summary>
    public GameObject FindShrineUI(Transform target)
    {
        if (shrineUIs.Count == 0)
            return null;

        foreach (var ui in shrineUIs)
        {
            if (ui.GetComponent<ObjectiveUI>().target == target)
                return ui;
        }

        return null;
    }

    /// <summary>
    /// Same search as FindShrineUI, over the player markers.
    /// </summary>
    public GameObject FindPlayerUI(Transform target)
    {
        if (playerUIs.Count == 0)
            return null;

        foreach (var ui in playerUIs)
        {
            if (ui.GetComponent<ObjectiveUI>().target == target)
                return ui;
        }

        return null;
    }

    /// <summary>
    /// Removes and destroys the first scroll marker for target and returns true, or returns false
    /// when none matches. Returning straight after Remove keeps the foreach from advancing over the
    /// modified list.
    /// </summary>
    public bool RemoveScrollUI(Transform target)
    {
        if (scrollUIs.Count == 0)
            return false;

        foreach (var ui in scrollUIs)
        {
            if (ui.GetComponent<ObjectiveUI>().target == target)
            {
                scrollUIs.Remove(ui);
                Destroy(ui);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same remove-and-destroy pattern, for player markers.
    /// </summary>
    public bool RemovePlayerUI(Transform target)
    {
        if (playerUIs.Count == 0)
            return false;

        foreach (var ui in playerUIs)
        {
            if (ui.GetComponent<ObjectiveUI>().target == target)
            {
                playerUIs.Remove(ui);
                Destroy(ui);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same pattern for shrine markers; Shrine.ActivateShrine calls it to drop its marker once
    /// opened.
    /// </summary>
    public bool RemoveShrineUI(Transform target)
    {
        if (shrineUIs.Count == 0)
            return false;

        foreach (var ui in shrineUIs)
        {
            if (ui.GetComponent<ObjectiveUI>().target == target)
            {
                shrineUIs.Remove(ui);
                Destroy(ui);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Empties currentObjective, forgets the trigger, clears the top-left message, destroys the
    /// objective markers and reloads the DEFAULT entry; scroll, shrine and player markers stay.
    /// </summary>
    public void ClearObjective()
    {
        currentObjective = string.Empty;
        lastObjectiveTrigger = null;
        MonoSingleton<GameManager>.instance.GetEventMessageUI().Clear(UIEventMessage.EVENT_POSITION.TOP_LEFT);
        ClearAllTargets();
        objectiveData = objectiveDatabase.GetObjective(ObjectiveDatabase.ObjectiveID.DEFAULT);
    }

    /// <summary>
    /// Destroys the first objective marker aimed at target and reports whether one was found; the
    /// early return keeps the foreach valid after Remove.
    /// </summary>
    public bool ClearTarget(Transform target)
    {
        if (objectiveUIs.Count == 0)
            return false;

        foreach (var ui in objectiveUIs)
        {
            if (ui.GetComponent<ObjectiveUI>().target == target)
            {
                objectiveUIs.Remove(ui);
                Destroy(ui);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Destroys obj whether or not it was listed; the result only tells whether it was removed from
    /// objectiveUIs.
    /// </summary>
    public bool ClearTarget(GameObject obj)
    {
        if (obj == null)
            return false;

        bool b = objectiveUIs.Remove(obj);
        Destroy(obj);
        return b;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the list is emptied now, so the old
    /// markers are untracked at once.
    /// </summary>
    public void ClearAllTargets()
    {
        foreach (var ui in objectiveUIs)
        {
            Destroy(ui);
        }

        objectiveUIs.Clear();
    }

    /// <summary>
    /// Linear scan for the smallest non-negative distTarget, skipping destroyed markers and those
    /// without an ObjectiveUI or a target. For distances 12, -1 and 7 it returns the marker at 7;
    /// when none qualifies it returns null.
    /// </summary>
    public ObjectiveUI GetClosestObjective()
    {
        float minDist = float.MaxValue;
        ObjectiveUI objUI = null;
        for (int i = 0; i < objectiveUIs.Count; i++)
        {
            if (objectiveUIs[i] == null)
                continue;

            var objective = objectiveUIs[i].GetComponent<ObjectiveUI>();

            if (objective == null)
                continue;

            if (objective.target == null)
                continue;

            if (objective.distTarget < 0.0f)
                continue;

            if (objective.distTarget < minDist)
            {
                minDist = objective.distTarget;
                objUI = objective;
            }
        }

        return objUI;
    }
}
