/*
 * A moving light that advances through a list of positions on a timer, while a column material's
 * emissive value rises with elapsed time. It takes part in level resets through IReseteable.
 * StartDestroyer runs the Destroyer coroutine and registers with LevelState. TriggerReset stops
 * the coroutine and tweens, hides the light with zero alpha, puts it back at its start position
 * and clears the counters. Start captures the original position and then resets.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LightDestroyer : MonoBehaviour, IReseteable
{

    public Transform lightDestroyer;
    public List<Transform> positions = new List<Transform>();
    public MeshRenderer meshRendererColumn;
    Material matColumn;
    MeshRenderer meshRendererLightDestroyer;

    public float moveDuration = 3;
    public float timeBetweenSteps = 10;

    Vector3 originalPosition;

    public bool started = false;
    public bool startCountdown = false;
    public int currentPosition = 0;
    public float timeElapsed = 0;

    int reseteableID;

    void Awake()
    {

    }

    public void SetReseteableID(int id)
    {
        reseteableID = id;
    }

    public int GetReseteableID()
    {
        return reseteableID;
    }

    void Start()
    {
        // The column renderer needs at least four materials, because the fourth one is the one
        // driven here.
        matColumn = meshRendererColumn.materials[3];

        meshRendererLightDestroyer = lightDestroyer.GetComponent<MeshRenderer>();

        originalPosition = lightDestroyer.transform.position;

        TriggerReset();
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void DestroyThis()
    {
        positions.Clear();
        // Only this component is destroyed; the GameObject remains.
        Destroy(this);
    }

    public void TriggerReset()
    {
        started = false;
        startCountdown = false;

        StopCoroutine("Destroyer");
        DOTween.Kill(lightDestroyer);
        // The mesh material's tweens are killed separately, because the fade in StartEvent is not
        // given the id that MoveToPosition uses.
        DOTween.Kill(meshRendererLightDestroyer.material);

        lightDestroyer.gameObject.SetActive(false);
        Color col = meshRendererLightDestroyer.material.color;
        col.a = 0;
        meshRendererLightDestroyer.material.color = col;

        lightDestroyer.transform.position = originalPosition;

        SetColumnValue(0);
        currentPosition = 0;
        timeElapsed = 0;
    }

    public void ReseteableTriggered()
    {
        MonoSingleton<LevelState>.instance.AddReseteable(this);
    }

    public virtual void TriggerStart()
    {
        StartDestroyer();
    }

    // Update is called once per frame
    void Update()
    {
        if (started && startCountdown)
        {
            timeElapsed += Time.deltaTime;
            // The emissive value reaches 1 after four steps. With timeBetweenSteps 10 that is 40
            // s, when the move to position 5 begins, and the value keeps rising after that.
            SetColumnValue(timeElapsed / (4 * timeBetweenSteps));
        }

        if (GARRINO.IsDebug() && Input.GetKeyDown(KeyCode.L))
        {
            // The debug key starts the coroutine without registering for reset.
            StartCoroutine("Destroyer");
        }
    }

    void SetColumnValue(float x)
    {
        matColumn.SetFloat("_ValueEmissive", x);
    }

    public void StartDestroyer()
    {
        StartCoroutine("Destroyer");
        ReseteableTriggered();
    }

    public void FinishDestroyer()
    {
        StopCoroutine("Destroyer");
        // DOTween.Kill(this) removes the step moves, which carry this component as their id. The
        // light is then sent straight to positions[6].
        DOTween.Kill(this);
        lightDestroyer.DOMove(positions[6].position, moveDuration);
    }

    void StartEvent()
    {
        lightDestroyer.gameObject.SetActive(true);
        meshRendererLightDestroyer.material.DOFade(1, moveDuration);
        started = true;
    }

    void MoveToPosition(int i)
    {
        currentPosition = i;
        // positions needs at least seven entries, because indices up to 6 are used. Position 0 is
        // never a target, since the light starts from its original position.
        lightDestroyer.DOMove(positions[i].position, moveDuration).SetId(this);
    }

    public IEnumerator Destroyer()
    {
        StartEvent();
        MoveToPosition(1);

        // The countdown starts with the first move. Moves go to positions 1 through 6, one every
        // timeBetweenSteps seconds.
        startCountdown = true;
        yield return new WaitForSeconds(timeBetweenSteps);
        MoveToPosition(2);

        yield return new WaitForSeconds(timeBetweenSteps);
        MoveToPosition(3);

        yield return new WaitForSeconds(timeBetweenSteps);
        MoveToPosition(4);

        yield return new WaitForSeconds(timeBetweenSteps);
        MoveToPosition(5);
        yield return new WaitForSeconds(timeBetweenSteps);
        MoveToPosition(6);
    }
}
