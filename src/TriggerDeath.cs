/*
 * Kills or damages the local player on entry, with an optional water splash. hasTriggered is never
 * set, so each new entry applies it again.
 */
using UnityEngine;

public class TriggerDeath : SafeTrigger
{
    /// <summary>
    /// This field hides UnityEngine.Debug inside the class, so logging from here needs the fully
    /// qualified name.
    /// </summary>
    public bool Debug = false;
    public bool quickdie;
    public bool evadeIfLeaping;
    public bool isWater;
    public GameObject ParticlesSplash;

    public override void Start()
    {
        typeTrigger = TRIGGER_TARGET.MINE;
        base.Start();
    }

    protected override void DoTriggerEnter(Collider c)
    {
        if (evadeIfLeaping && c.GetComponent<PlayerController>().leaping)
            return;

        // QuickDie applies only in single player; multiplayer uses ReceiveDamage(true) even when
        // quickdie is set. The splash is skipped whenever quickdie is set.
        if(quickdie && !MonoSingleton<GameManager>.instance.GetIsMultiplayer())
            c.GetComponent<PlayerController>().QuickDie();
        else
            c.GetComponent<PlayerController>().ReceiveDamage(true);
        if(Debug)
        {
            GameObject o = GameObject.CreatePrimitive(PrimitiveType.Cube);
            o.transform.position = c.transform.position;
        }
        if (!quickdie)
            startsplash(c);
    }

    void startsplash(Collider c)
    {
        if (isWater)
        {
            // Parenting the splash and zeroing its localPosition puts it at the collider's origin;
            // unparenting it afterwards leaves it in place when the player moves.
            var splash = Instantiate(ParticlesSplash);
            splash.transform.SetParent(c.transform);
            splash.transform.localPosition = Vector3.zero;
            splash.transform.SetParent(null);
            splash.GetComponent<AquaSplash>().Splashcall();
        }
    }
}
