/*
 * Drives a loading screen by polling the scene manager every frame and mapping its flags to one of
 * three modes: not loading, loading or done. Start shows the target scene's screenshot, starts the
 * load and shows a new tip every 5 seconds. Update spins the loading image and, in the done mode,
 * triggers scene activation once. Timing uses unscaled time, so the screen keeps running even with
 * the time scale at zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Loads the scene chosen in GARRINOSceneManager, then activates it once loading finishes and at least
/// 3 s have passed.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public enum LOADING_MODE
    {
        NONE,
        LOADING,
        DONE
    }

    GARRINOSceneManager sceneManager;

    public CanvasGroupTools canvasGroupLoading;
    public RectTransform transImg;
    public Image img;

    public Sprite spr_loading;
    public Sprite spr_promptXbox;
    public Sprite spr_promptPS;
    public Sprite spr_promptPC;

    public TMPro.TextMeshProUGUI textTip;
    public TipsDatabase tipsDatabase;

    public Image conceptArt;

    public string sceneToLoad = string.Empty;
    public float timeLoading = 0;

    public float lastLoadingProgress;
    public float progress;
    public float speed = 50;

    public LOADING_MODE currentMode = LOADING_MODE.LOADING;

    public bool startedLoad = false;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        sceneManager = MonoSingleton<GARRINOSceneManager>.instance;
        sceneToLoad = sceneManager.sceneToLoad;
        
       
        // When the scene has no data entry or no screenshot, the concept art keeps its current
        // sprite.
        MySceneData md = sceneManager.sceneDatabase.FindItem(sceneManager.sceneToLoad);

        if (md != null && md.screenshot != null)
        {
           
            conceptArt.sprite = md.screenshot;
        }

        timeLoading = 0;
        startedLoad = false;

        // force is needed here because currentMode already starts as LOADING, so an unforced call
        // would return before setting the alpha and the sprite.
        SetMode(LOADING_MODE.LOADING, true);

        LoadLevel(sceneManager.sceneToLoad);

        // Shows the first tip at once and then a new one every 5 seconds, until the invoke is
        // cancelled or the object goes away.
        InvokeRepeating("UpdateTip", 0, 5);

        MonoSingleton<AudioManager>.instance.AudioGameStates(AudioManager.GameState.Loading);
    }

    // Update is called once per frame
    void Update()
    {
        progress = sceneManager.loadingProgress;
        timeLoading += Time.unscaledDeltaTime;

        // The flags are checked in this order, so a manager that is not loading yields NONE even
        // if its completion flag is set.
        if (!sceneManager.isLoading)
        {
            SetMode(LOADING_MODE.NONE);
        }
        else if (sceneManager.loadingComplete)
        {
            SetMode(LOADING_MODE.DONE);
        }
        else
        {
            SetMode(LOADING_MODE.LOADING);
        }

        UpdateMode(currentMode);
    }

    void UpdateTip()
    {
        textTip.text = tipsDatabase.GetRandomTip();
    }

    public void SetMode(LOADING_MODE mode, bool force = false)
    {
        // A repeat of the current mode is skipped, so the alpha and the sprite are set only when
        // the mode changes.
        if (currentMode == mode && force == false)
        {
            return;
        }

        switch (mode)
        {
            case LOADING_MODE.NONE:
                break;

            case LOADING_MODE.LOADING:
                canvasGroupLoading.SetDesiredAlpha(1, true);
                img.color = new Color(1, 1, 1, 1);
                img.sprite = spr_loading;
                break;
            case LOADING_MODE.DONE:
                canvasGroupLoading.SetDesiredAlpha(1, true);
                break;
        }

        currentMode = mode;
    }

    public void UpdateMode(LOADING_MODE mode)
    {
        switch (mode)
        {
            case LOADING_MODE.NONE:
                break;

            case LOADING_MODE.LOADING:
                // The negative angle spins the image clockwise at speed degrees per second: at the
                // default 50 and 60 frames per second, that is about 0.83 degrees a frame.
                transImg.Rotate(0, 0, -1f * Time.unscaledDeltaTime * speed);
                break;
            case LOADING_MODE.DONE:
                // startedLoad makes the activation call happen only once. timeLoading keeps the
                // screen up for at least 3 seconds even when the load finishes sooner.
                if (timeLoading > 3 && startedLoad == false)
                {
                    startedLoad = true;
                    sceneManager.ActivateLoadedLevel();
                }
                transImg.Rotate(0, 0, -1f * Time.unscaledDeltaTime * speed);
                break;
        }
    }

    public void HideUI()
    {
        // Kills tweens tied to this component without completing them, fades the group out, and
        // fades the image out over 1 second on unscaled time.
        DG.Tweening.DOTween.Kill(this, false);
        canvasGroupLoading.SetDesiredAlpha(0);
        img.DOFade(0, 1).SetUpdate(true);
    }

    public void LoadLevel(string n)
    {
        sceneManager.LoadScene(n);
    }
}
