/*
 * Implements a rune hazard whose material fades in and out and that can switch an optional
 * LightSphere. Activate acts only on a change of isActive. Connection and Disconnection both adopt
 * the generator's rune id before activating or deactivating. Unlike LightOrb, a rune switches off
 * on any disconnection, whatever the remaining generators or breakAllGeneratorsToTurnOff.
 */
using DG.Tweening;
using UnityEngine;

public class LightRune : LightHazard
{
    public LightSphere lightSphere;
    public int runeId;
    MeshRenderer meshRenderer;

    public override void Awake()
    {
        base.Awake();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void OnDestroy()
    {
        DestroyImmediate(meshRenderer.material);
    }

    public void Activate(bool e)
    {
        // Repeated calls with the same value do nothing, so the fades and sphere calls run once
        // per change.
        if (isActive == e)
        {
            return;
        }
        this.isActive = e;
        if (this.isActive)
        {
            meshRenderer.material.DOFade(1f, 1f);
            if (lightSphere)
            {
                lightSphere.TurnOn();
            }
        }
        else
        {
            meshRenderer.material.DOFade(0f, 1f);
            if (lightSphere)
            {
                lightSphere.TurnOff();
            }
        }
    }

    protected override void Connection(LightGenerator g)
    {
        Debug.Log("Connected " + g.name + " with " + this.gameObject.name);
        var flagFullyConnected = false;
        var flagIsGeneratorsot0 = false;
        // Example: a rune with id 3 connecting to generator 5 takes id 5; both branches set the
        // flag, so Activate(true) always follows.
        if (runeId == g.runeId)
        {
            flagIsGeneratorsot0 = true;
            flagFullyConnected = true;
        }

        if (!flagIsGeneratorsot0)
        {
            runeId = g.runeId;
            flagFullyConnected = true;
        }

        if (!flagFullyConnected)
        {
            return;
        }

        Activate(true);
    }
    protected override void Disconnection(LightGenerator g)
    {
        Debug.Log("Disconnected " + g.name + " from " + this.gameObject.name);
        var flagFullyConnected = false;
        var flagIsGeneratorsot0 = false;
        if (runeId == g.runeId)
        {
            flagIsGeneratorsot0 = true;
            flagFullyConnected = true;
        }

        if (!flagIsGeneratorsot0)
        {
            runeId = g.runeId;
            flagFullyConnected = true;
        }

        if (!flagFullyConnected)
        {
            return;
        }
        
        // Runs even when other generators remain in the list.
        Activate(false);
        // Stops the big rune loop sound on every disconnection.
        AudioManager.instance.PostEvent("ActionEvent/LightRune/Big/Loop", AudioManager.EventAction.Stop, gameObject);
    }

    public override void TriggerReset()
    {
        base.TriggerReset();
        // A reset switches the rune back on without reconnecting any generator.
        Activate(true);
    }
}
