/*
 * Implements an orb hazard that lights while generators feed it and can also be broken directly by
 * holding interact. Generators connect and disconnect through the base class. Connection shows the
 * generator's rune and turns the orb on. Disconnection turns it off unless
 * breakAllGeneratorsToTurnOff is set and generators remain. TurnOff enables linked objects and
 * cinematics, waits half a second and hides the effect. It then asks each remaining generator to
 * check whether any of its hazards is still lit, so generators left with no active hazard fade
 * too.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightOrb : LightHazard
{
    public RuneScript rune;
    public Light orbLight;
    public MeshRenderer sphereMeshRenderer;
    public SphereCollider orbCollider;
    public MeshRenderer orbMeshRenderer;
    public MeshRenderer columnMeshRenderer;
    public GameObject particlesExplosionPrefab;
    public GameObject[] onDestroyEnable;
    public GARRINO_Cinematic2[] onDestroyEnableCinematics;

    public string onDestroySubtitleID = string.Empty;

    GameManager gm;

    // Use this for initialization

    public override void Awake()
    {
        base.Awake();
        gm = GameManager.instance;
    }

    public override void Start()
    {
        base.Start();
        // Unforced, so an orb whose isActive is already true does not start its effect here.
        TurnOn();
    }

    public override void TriggerStart()
    {
        base.TriggerStart();
        // A trigger-driven start turns the orb off directly.
        StartCoroutine(TurnOff());
    }

    void OnDestroy()
    {
        // Each material was instanced by reading .material; all three instances are destroyed with
        // the orb.
        DestroyImmediate(columnMeshRenderer.material);
        DestroyImmediate(sphereMeshRenderer.material);
        DestroyImmediate(orbMeshRenderer.material);
    }

    void OnTriggerStay(Collider c)
    {
        // This override reacts only to the local player's tagged collider, records it and then
        // runs DoTriggerStay.
        if (!isEnabled)
        {
            return;
        }
        if (!c.CompareTag("Player"))
        {
            return;
        }
        if (!c.GetComponent<PlayerController>().isMine)
        {
            return;
        }

        this.playerInsideFlag = true;
        this.lastCollider = c;
        this.DoTriggerStay(this.lastCollider);
    }

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (!this.isActive)
        {
            return;
        }

        // The BREAK prompt is added once, on entry, and only while the orb is lit.
        gm.GetInteractionBar().AddAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, gameObject);
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, true);
    }

    protected override void DoTriggerStay(Collider c)
    {
        base.DoTriggerStay(c);
        if (!this.isActive)
        {
            return;
        }
        if (!c.GetComponent<PlayerController>().CanInteract())
        {
            return;
        }

        if (gm.playerInput.Interact.WasPressed)
        {
            // Same hold setup as LightGenerator: the hold stays valid only while the player can
            // interact and BREAK remains active on the bar.
            StartCoroutine(GARRINO.HoldingButton(gm.playerInput.Interact,
                () =>
                c.GetComponent<PlayerController>().CanInteract()&&
                    gm.GetInteractionBar().ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true),
                Break,
                HoldFail,
                UpdateHolding));
        }
    }

    void UpdateHolding(float x)
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, x, true, true);
    }

    void HoldFail()
    {
        gm.GetInteractionBar().UpdateAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, 0f, true, true);
    }

    public void Break()
    {
        StartCoroutine(gm.GetPlayer().GetComponent<PlayerController>().faceLocation(transform.position, gm.GetPlayer().transform.position, 0.025f, 0));
        gm.GetPlayer().GetComponent<PlayerController>().SetTrigger("DestroyOrb");
        AudioManager.instance.PostEvent("ActionEvent/LightGenerator/Destroy", gameObject);
        gm.TriggerAchievement(GameManager.ACHIEVEMENTS.ORB);
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            PhotonView pv = this.GetComponent<PhotonView>();
            // Sent to All, including this client, so TurnOffOrbRemote also runs here; only that
            // path launches the destroy subtitle.
            pv.RPC("TurnOffOrbRemote", PhotonTargets.All);
        }
        else
        {
            StartCoroutine(TurnOff());
            gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, true);
            // In single player the noise is raised directly, since there is no master client to do
            // it.
            aiBlackboard.instance.Noise(transform.position, 5f);
        }
        // TurnOff enables these objects as well.
        foreach (GameObject g in this.onDestroyEnable)
        {
            if (g != null)
            {
                g.SetActive(true);
            }
        }
    }
    public void TurnOn(bool force = false)
    {
        if (this.isActive && !force)
        {
            return;
        }
        this.isActive = true;
        ActivateEffect();
    }

    public IEnumerator TurnOff(bool force = false)
    {
        if (!this.isActive && !force)
        {
            yield break;
        }
        // Cleared before the delay so a second unforced TurnOff returns at once.
        this.isActive = false;
        foreach (GameObject g in this.onDestroyEnable)
        {
            if (g != null)
            {
                g.SetActive(true);
            }
        }
        foreach (GARRINO_Cinematic2 c in this.onDestroyEnableCinematics)
        {
            if(c!=null)
            {
                c.enabled = true;
            }
        }
        // The effect stays visible for half a second after the break.
        yield return new WaitForSeconds(0.5f);
        DisableEffect();
        // When Disconnection started this, the departing generator has already been removed from
        // the list, so only the remaining generators are checked.
        foreach (LightGenerator g in generators)
        {
            g.CheckIfAnyConnected();
        }
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        // Forced to restore the effect; the linked objects are then hidden again.
        TurnOn(true);
        foreach (GameObject g in this.onDestroyEnable)
        {
            if (g != null)
            {
                g.SetActive(false);
            }
        }
    }

    [PunRPC]
    public void TurnOffOrbRemote()
    {
        StartCoroutine(TurnOff());
        gm.GetInteractionBar().RemoveAction(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.BREAK, true, true);
        // Only the master raises the noise, so it happens once across clients.
        if (PhotonNetwork.isMasterClient)
        {
            aiBlackboard.instance.Noise(transform.position, 5f);//Emits noise, but only once
        }
        gm.LaunchDialogID(onDestroySubtitleID, SubtitleScript.subPriority.YAMIKO_COMMENT);
    }
    protected override void Connection(LightGenerator g)
    {
        if (GARRINO.IsDebug())
        {
            Debug.Log("Connected " + g.name + " with " + this.gameObject.name);
        }
        var flagFullyConnected = false;
        var flagIsGeneratorsot0 = false;
        // If the rune shows a different id, the second branch switches it to g's id. Either way
        // the rune ends up on g's id and activated, and the flag is set in both branches.
        if (rune.runeId == g.runeId)
        {
            flagIsGeneratorsot0 = true;
            rune.Activate(true);
            flagFullyConnected = true;
        }

        if (!flagIsGeneratorsot0)
        {
            rune.SetRuneNum(g.runeId);
            rune.Activate(true);
            flagFullyConnected = true;
        }

        if (!flagFullyConnected)
        {
            return;
        }

        // Unforced, so an orb that is already lit is not restarted.
        TurnOn();
    }
    protected override void Disconnection(LightGenerator g)
    {
        if (GARRINO.IsDebug())
        {
            Debug.Log("Disconnected " + g.name + " from " + this.gameObject.name);
        }
        var flagFullyConnected = false;
        var flagIsGeneratorsot0 = false;
        // Mirrors Connection: the rune is set to g's id and switched off in either branch.
        if (rune.runeId == g.runeId)
        {
            flagIsGeneratorsot0 = true;
            rune.Activate(false);
            flagFullyConnected = true;
        }

        if (!flagIsGeneratorsot0)
        {
            rune.SetRuneNum(g.runeId);
            rune.Activate(false);
            flagFullyConnected = true;
        }

        if (!flagFullyConnected)
        {
            return;
        }

        // Example: with two generators and the flag set, breaking one leaves Count 1 and the orb
        // stays lit; breaking the second leaves Count 0 and the orb turns off.
        if (this.breakAllGeneratorsToTurnOff && this.generators.Count > 0)
        {
            return;
        }

        StartCoroutine(TurnOff());
    }


    private void ActivateEffect()
    {
        this.sphereMeshRenderer.material.DOFade(0.5f, 3f);
        this.orbCollider.enabled = true;
        AudioManager.instance.PostEvent("ActionEvent/LightOrb/Loop", gameObject);
        this.orbLight.GetComponent<PointLightScript>().TurnOn(3f, false);
        this.orbMeshRenderer.material.DOFade(1f, 1f);

        this.columnMeshRenderer.material.DOFade(1f, "_EmissiveColor", 1f);
    }

    private void DisableEffect()
    {
        this.columnMeshRenderer.material.DOFade(0f, "_EmissiveColor", 1f);
        this.sphereMeshRenderer.material.DOFade(0f, 3f);
        this.orbCollider.enabled = false;
        this.orbLight.GetComponent<PointLightScript>().TurnOff(3f, false);
        this.orbMeshRenderer.material.DOFade(0f, 1f);
        if (particlesExplosionPrefab)
        {
            Instantiate(particlesExplosionPrefab, this.orbMeshRenderer.transform.position, Quaternion.identity);
        }
        // rune is checked for null here, unlike in Connection and Disconnection.
        if (rune)
        {
            rune.Activate(false);
        }
        AudioManager.instance.PostEvent("ActionEvent/LightOrb/Loop", AudioManager.EventAction.Stop, gameObject);
        AudioManager.instance.PostEvent("ActionEvent/LightOrb/Close", gameObject);
    }
}
