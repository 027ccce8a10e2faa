/*
 * Provides a breakable generator that powers a list of LightHazard objects. While it is active and
 * the local player stands in its trigger, holding interact breaks it. Break turns the player
 * toward it, sends SimpleBreak to other clients in multiplayer, then runs SimpleBreak locally.
 * SimpleBreak enables linked objects, resets checkpoints and starts the TurnOff coroutine, which
 * after half a second disconnects every hazard and fades the generator out. TurnOn, called from
 * Start and TriggerReset, reconnects the hazards and restores the visuals. Rune ids come from a
 * static set shared by all generators, and FreeMemory clears that set.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightGenerator : SafeTrigger
{
    /// <summary>
    /// Shared by every generator instance; its size decides the next generator's rune id.
    /// </summary>
    static HashSet<int> usedRuneIds;
    [HideInInspector]
    public int runeId;

    public MeshRenderer orbMeshRenderer;
    public MeshRenderer columnMeshRenderer;
    public GameObject particlesExplosionPrefab;
    public RuneScript runeParticles;
    public Light decorativeLight;
    public List<LightHazard> hazards = new List<LightHazard>();

    public List<GameObject> gameObjectsToActivate;

    public List<Checkpoint> checkpointsToActivate;

    bool isActive = true;
    public bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            this.isActive = value;
        }
    }
    /// <summary>
    /// Set for the half second of TurnOff's delay so DoTriggerStay stops offering the break prompt
    /// before isActive clears; TurnOn resets it.
    /// </summary>
    bool turningOff = false;

    GameManager gm;

    public override void Awake()
    {
        base.Awake();
        this.gm = GameManager.instance;
        if (usedRuneIds == null)
        {
            usedRuneIds = new HashSet<int>();
        }
        // Example: the fourth generator to wake sees Count 3 and gets rune 3. Once ids 0 to 23 are
        // all in the set, Count stays 24, so every later generator gets 24 % 24 = 0.
        this.runeId = usedRuneIds.Count;
        this.runeId = this.runeId % 24;
        usedRuneIds.Add(this.runeId);
        if (gameObjectsToActivate == null)
        {
            gameObjectsToActivate = new List<GameObject>();
        }
        if (hazards == null)
        {
            hazards = new List<LightHazard>();
        }
    }

    void OnDestroy()
    {
        DestroyImmediate(columnMeshRenderer.material);
        DestroyImmediate(orbMeshRenderer.material);
    }

    // Use this for initialization
    public override void Start()
    {
        // The trigger type is assigned before base.Start runs, so the base sees MINE.
        typeTrigger = TRIGGER_TARGET.MINE;
        base.Start();
        // Forced because isActive starts true, and an unforced TurnOn would return at once without
        // connecting the hazards.
        TurnOn(true);
    }

    public override bool Update()
    {
        // False means this frame's interaction handling was skipped, either by the base or because
        // the generator is off.
        if (!base.Update())
        {
            return false;
        }
        if (!this.isActive)
        {
            return false;
        }
        if (playerInsideFlag)
        {
            // lastCollider is the collider recorded by the trigger and is read here as the
            // player's.
            if (!lastCollider.GetComponent<PlayerController>().CanInteract())
            {
                return false;
            }
            if (gm.playerInput.Interact.WasPressed)
            {
                // The lambda keeps the hold valid only while the player can still interact and the
                // BREAK action is still active on the bar; Break, HoldFail and UpdateHolding are
                // passed after it.
                StartCoroutine(GARRINO.HoldingButton(gm.playerInput.Interact,
                    () => 
                    lastCollider.GetComponent<PlayerController>().CanInteract()&&
                        gm.GetInteractionBar().ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true), 
                    Break, 
                    HoldFail, 
                    UpdateHolding));
            }
        }
        return true;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        // Leaving the trigger always removes the BREAK prompt, even if the generator is already
        // off.
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, true);
    }
    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);
        if (!this.isActive||turningOff)
        {
            return;
        }
        // Re-offered on every stay frame while the generator is active and not in the middle of
        // turning off.
        gm.GetInteractionBar().AddAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, gameObject);
    }

    void UpdateHolding(float x)
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, x, true, true);
    }
    void HoldFail()
    {
        // A failed hold resets the bar's BREAK progress to 0.
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, 0f, true, true);
    }

    public void Break()
    {
        // Turns the player toward the generator before the DestroyOrb animation trigger.
        StartCoroutine(gm.GetPlayer().GetComponent<PlayerController>().faceLocation(transform.position, gm.GetPlayer().transform.position, 0.025f, 0));
        gm.GetPlayer().GetComponent<PlayerController>().SetTrigger("DestroyOrb");
        if (gm.GetIsMultiplayer())
        {
            // Sent to Others only because SimpleBreak runs locally on the next line; with All,
            // this client would run it twice.
            GetComponent<PhotonView>().RPC("SimpleBreak", PhotonTargets.Others);
        }
        SimpleBreak();
    }
    [PunRPC]
    public void SimpleBreak()
    {
        AudioManager.instance.PostEvent("ActionEvent/LightGenerator/Destroy", this.gameObject);
        // Only a generator whose grandparent is named CenterBarrier signals the musical objective.
        if (this.gameObject.transform.parent.parent.name == "CenterBarrier")
        {
            MusicManager.instance.musicalObjectiveEvent();
        }
        foreach (GameObject g in this.gameObjectsToActivate)
        {
            g.SetActive(true);
        }
        foreach (Checkpoint c in this.checkpointsToActivate)
        {
            c.ForceTriggerReset();
        }
        // Hazards are disconnected inside the coroutine, half a second after this call.
        StartCoroutine(TurnOff());
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, true);
        // Skipped only on a multiplayer client that is not master, so in multiplayer the noise is
        // raised once, by the master.
        if (!gm.MultiAndNonMaster())
        {
            aiBlackboard.instance.Noise(transform.position, 5f);
        }
        gm.TriggerAchievement(GameManager.ACHIEVEMENTS.ORB);
        ReseteableTriggered();
    }

    public override void TriggerStart()
    {
        base.TriggerStart();
        // Trigger-driven breaks skip the player animation and the RPC and go straight to the local
        // break.
        SimpleBreak();
    }

    public void TurnOn(bool force = false)
    {
        // Without force, an already active generator is left alone and its hazards are not
        // reconnected.
        if (this.isActive && !force)
        {
            return;
        }
        this.isActive = true;
        this.turningOff = false;
        foreach (var h in hazards)
        {
            // Null entries in the hazards list are skipped.
            if (h == null)
            {
                continue;
            }
            h.ConnectGenerator(this);
        }
        this.orbMeshRenderer.material.DOFade(1f, 1f);
        this.runeParticles.SetRuneNum(this.runeId);
        this.runeParticles.Activate(true);
        this.decorativeLight.DOIntensity(3f, 1f);
        this.columnMeshRenderer.material.DOFade(1f, "_EmissiveColor", 1f);
    }

    public IEnumerator TurnOff(bool force = false)
    {
        if (!this.isActive && !force)
        {
            yield break;
        }
        // isActive stays true during the delay; only TurnOffSimple clears it.
        turningOff = true;
        yield return new WaitForSeconds(0.5f);
        foreach (var h in hazards)
        {
            if (h == null)
            {
                continue;
            }
            h.DisconnectGenerator(this);
        }
        TurnOffSimple();
    }

    public void CheckIfAnyConnected()
    {
        // LightOrb calls this after fading. It dims the generator only when none of its hazards is
        // still active, and it leaves the hazards connected.
        foreach (var h in hazards)
        {
            if (h == null) continue;
            if (h.isActive)
            {
                return;
            }
        }
        TurnOffSimple();
    }

    public void TurnOffSimple()
    {
        // Unlike TurnOff, this touches only the visuals and does not disconnect any hazard.
        this.isActive = false;
        this.orbMeshRenderer.material.DOFade(0f, 0.1f);
        if (particlesExplosionPrefab)
        {
            Instantiate(particlesExplosionPrefab, this.orbMeshRenderer.transform.position, Quaternion.identity);
        }
        this.runeParticles.Activate(false);
        this.decorativeLight.DOIntensity(0f, 1f);
        this.columnMeshRenderer.material.DOFade(0f, "_EmissiveColor", 1f);
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        // Forced so a reset always reconnects the hazards and restores the visuals.
        TurnOn(true);
    }

    [PunRPC]
    public void TurnOffRemote()
    {
        // Same turn-off as SimpleBreak, without the object activation, checkpoint reset and
        // achievement.
        StartCoroutine(TurnOff());
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, true);
        if (gm.MultiAndMaster())
        {
            aiBlackboard.instance.Noise(transform.position, 5f);//Emits noise, but only once
        }
    }

    void OnDrawGizmosSelected()
    {
        for (int i = 0; i < hazards.Count; i++)
        {
			if( hazards[i]==null)
                continue;
            // Gizmo lines are yellow for LightBarrier hazards and cyan for every other hazard.
            if(hazards[i] is LightBarrier)
            {
                Gizmos.color = Color.yellow;
            }
            else
            {
                Gizmos.color = Color.cyan;
            }
            Gizmos.DrawLine(this.transform.position, hazards[i].transform.position);
        }
    }

    public static void FreeMemory()
    {
        if (usedRuneIds != null)
        {
            // After clearing, the next generators to wake are numbered from 0 again.
            usedRuneIds.Clear();
        }
    }
}
