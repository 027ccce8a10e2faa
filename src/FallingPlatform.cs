/*
 * A platform that shakes and then collapses when something enters its trigger, and that can be
 * restored by a reset. In Start, the children of targetGO are recorded as pieces along with their
 * local positions. Entering the trigger starts the ShakeFall coroutine, which shakes the platform,
 * camera and controller, then drops the pieces by making their rigidbodies non-kinematic.
 * TriggerReset reverses all of this: it stops the coroutine, puts the pieces back kinematic at
 * their recorded positions, turns off the particles and re-enables the leap collider. Multiplayer
 * games ignore trigger enter and exit.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FallingPlatform : SafeTrigger
{
    public enum ThisPlatformMaterial
    {
        None,
        Wood,
        Rock
    }

    public GameObject targetGO;
    public GameObject colliderLeap;
    public GameObject ParticlesSplash;
    public Transform particlesRubbleContainer;
    public List<Transform> pieces = new List<Transform>();
    List<Vector3> originalPositions = new List<Vector3>();
    public bool isWater;
    public bool isFalling;
    public bool hasFallen;

    public Vector3 shake = Vector3.one;
    public float shakeTime = 4;
    public float fallTime = 4;
    public float Delay = 3;

    string fabricFallingMaterialName;
    public ThisPlatformMaterial fabricPlatformMaterialName;

    public override void Awake()
    {
        base.Awake();
        // The enum name is turned into a string once here. It forms the audio event paths; for
        // Wood the start event is "ActionEvent/FallingBlocks/Wood/Start".
        fabricFallingMaterialName = fabricPlatformMaterialName.ToString();
    }
    public override void Start()
    {
        base.Start();

        if (originalPositions == null)
        {
            originalPositions = new List<Vector3>();
        }
        else
        {
            originalPositions.Clear();
        }

        if (pieces == null)
        {
            pieces = new List<Transform>();
        }
        else
        {
            // Any pieces assigned in the inspector are discarded. The list is rebuilt from
            // targetGO's direct children so that pieces[i] always matches originalPositions[i].
            pieces.Clear();
        }

        // This runs after base.Start, so it overrides whatever trigger target the base sets.
        typeTrigger = TRIGGER_TARGET.ANY;

        foreach (Transform child in targetGO.transform)
        {
            pieces.Add(child);
            originalPositions.Add(new Vector3(child.localPosition.x, child.localPosition.y, child.localPosition.z));
        }
    }

    void Init()
    {
        hasFallen = false;
        isFalling = false;

        TriggerReset();
    }

    public override void TriggerReset()
    {
        base.TriggerReset();

        // StopCoroutine by name only stops coroutines started with the string overload, which is
        // how DoTriggerEnter starts ShakeFall.
        StopCoroutine("ShakeFall");
        targetGO.transform.localPosition = Vector3.zero;
        targetGO.transform.localRotation = Quaternion.identity;
        for (int i = 0; i < pieces.Count; i++)
        {
            Transform piece_Tr = pieces[i];

            // Children without a Rigidbody are skipped and keep their current transform.
            if (piece_Tr.GetComponent<Rigidbody>() == null)
            {
                continue;
            }

            piece_Tr.GetComponent<Rigidbody>().isKinematic = true;
            piece_Tr.localPosition = originalPositions[i];
            piece_Tr.localRotation = Quaternion.identity;
        }

        hasFallen = false;
        isFalling = false;
        EnableParticles(false);
        FallAudio(false, true);
        colliderLeap.SetActive(true);
		
		// Kills any tween with the "CameraShake" id so that a shake does not carry over past the
		// reset.
		DOTween.Kill ("CameraShake");
    }

    protected override void DoTriggerEnter(Collider c)
    {
        // isFalling stays true from the start of ShakeFall until the next reset, so a platform
        // collapses only once per reset.
        if (isFalling || MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            return;
        }

        // The platform registers itself with the base reset mechanism before it starts falling, so
        // a later reset can restore it.
        ReseteableTriggered();
        StartCoroutine("ShakeFall");
    }

    protected override void DoTriggerExit(Collider c)
    {
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            return;
        }

        DOTween.Kill("CameraShake");
    }

    protected override void DoTriggerStay(Collider c)
    {

    }

    void Fall()
    {
        EnableParticles(false);
        colliderLeap.SetActive(false);
        for (int i = 0; i < pieces.Count; i++)
        {
            Transform piece_Tr = pieces[i];

            // Each piece is expected to have a Rigidbody here; turning off isKinematic hands the
            // piece to physics so it drops.
            piece_Tr.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    public override void TriggerStart()
    {
        base.TriggerStart();
        Fall();
    }

    IEnumerator ShakeFall()
    {
        EnableParticles(true);
        isFalling = true;
        FallAudio(true, false);
        // The camera shake strength is the magnitude of the shake vector, so the default (1,1,1)
        // gives about 1.73.
        transform.DOShakePosition(shakeTime, shake);
        Camera.main.GetComponent<CameraSettings>().ShakeCamera2(shake.magnitude, 0.0f, shakeTime);
        MonoSingleton<GameManager>.instance.InputVibration(100.0f, 100.0f, shakeTime, 0.0f);
        // The wait uses fallTime, not shakeTime; with both at the default 4 the drop begins as the
        // shake ends.
        yield return new WaitForSeconds(fallTime);

        Fall();
        FallAudio(false, true);
        hasFallen = true;

        if (isWater)
        {
            ParticlesSplash.SetActive(true);
        }

        yield return null;
    }

    void EnableParticles(bool state)
    {
        if (particlesRubbleContainer == null)
        {
            return;
        }

        foreach (Transform child in particlesRubbleContainer.transform)
        {
            // Playground systems are switched through their emit flag and Unity particle systems
            // through Play and Stop. Children with neither component are ignored.
            if (child.GetComponent<ParticlePlayground.PlaygroundParticlesC>() != null)
            {
                ParticlePlayground.PlaygroundParticlesC pspc = child.GetComponent<ParticlePlayground.PlaygroundParticlesC>();
                pspc.emit = state;
            }
            else if (child.GetComponent<ParticleSystem>() != null)
            {
                if (state)
                {
                    child.GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    child.GetComponent<ParticleSystem>().Stop();
                }
            }
        }
    }

    /// <summary>
    /// falling posts the Start and Loop events; fallen stops the Loop event and posts Fall. Both
    /// use targetGO as the emitter.
    /// </summary>
    void FallAudio(bool falling, bool fallen)
    {
        if (falling)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/FallingBlocks/" + fabricFallingMaterialName + "/Start", targetGO.gameObject);
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/FallingBlocks/" + fabricFallingMaterialName + "/Loop", targetGO.gameObject);
        }

        if (fallen)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/FallingBlocks/" + fabricFallingMaterialName + "/Loop", AudioManager.EventAction.Stop, targetGO.gameObject);
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/FallingBlocks/" + fabricFallingMaterialName + "/Fall", targetGO.gameObject);
        }
    }
}
