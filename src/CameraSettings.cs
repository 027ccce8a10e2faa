/*
 * Controls one camera object: it finds the attached post-processing components, picks which camera
 * controller is active, and applies and saves graphics settings held in GameData. At Start, Init
 * caches the components and forces a camera type, then LoadSettings applies resolution, effect
 * toggles, gamma and per-layer culling. Later callers switch modes through SelectCameraType, which
 * hands off to UpdateTypeComponents. Photo, free and static modes each remember the previous type
 * so they can restore it. Shake, steadicam drift, FOV and blur, depth-of-field and vignette
 * changes are DOTween tweens, many tagged with string ids so they can be killed or checked by id.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Rendering;

using DG.Tweening;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;

public class CameraSettings : MonoBehaviour
{
    /// <summary>
    /// Cached GameManager singleton, set in Init; Update, photo mode and the slow-motion methods
    /// read it without null checks, so Init must run first.
    /// </summary>
    private GameManager gm;
    /// <summary>
    /// Cached GameData singleton; its local section supplies display settings, FOVs and culling
    /// distance, and SaveCurrentConfig writes back into it.
    /// </summary>
    private GameData settings;

    //MAIN CAMERA COMPONENT
    [Header ("Current Camera")]
    public Camera cam;
    /// <summary>
    /// The mode that decides which controller component drives the camera; UpdateTypeComponents
    /// enables the matching one and disables the others.
    /// </summary>
    public enum CAMERA_TYPE
    {
        GAME,
        FREE,
        VR,
        STATIC
    };
    // Current camera type
    public CAMERA_TYPE cameraType;
    // Store the original inspector type
    private CAMERA_TYPE originalCameraType;
    // Store the last camera type in case we need to restore it
    private CAMERA_TYPE tempCameraType;
    // Store the last camera type in case we need to restore it
    private CAMERA_TYPE tempCameraType2;
    // Store the last camera type in case we need to restore it
    private CAMERA_TYPE tempCameraType3;

    public bool screenSpaceReflectionsEnabled;

    //CAMERA TYPE COMPONENTS
    [Header("Camera Types")]
    // Camera when we are in game
    public CameraController cameraController;
    // Camera when we are in VR mode
    public TouchCamera cameraVR;
    // Camera when we are in Free mode
    public ExtendedFlyCam cameraFree;
    // The current camera
    private MonoBehaviour cameraCurrent;

    //GAMEPLAY EFFECTS
    [Header("Gameplay Effects")]
    // Camera gameplay effect when viewing concealed zones
    public CameraKarasuFX karasuFX;
    // Camera gameplay effect when showing shadows through walls
    public CameraShadowsFX shadowsFX;

    // Graphic Effect Components //
    [Header("Cinematic Effects")]
    // Anti Aliasing
    public AntiAliasing antialiasing;
    // Bloom
    public Bloom bloom;
    // Depth of field
    public DepthOfField depthOfField;
    // Ambient Oclusion
    public AmbientOcclusion ambientOcclusion;
    // Lens Aberration
    public LensAberrations lensAberration;
    // SSR Reflection
    public ScreenSpaceReflection ssr;
    // ColorGrading
    public TonemappingColorGrading tonemapping;
    // Stylistic Fog
    public StylisticFog stylisticFog;
    // Motion blur effect
    public MotionBlur motion;


    // Graphic Effect Components //
    [Header("Image Effects")]
    // SunShaftCapabilities
    public SunShafts sunShafts;
    // Blur effect
    public BlurOptimized blur;

    // Graphic Effect flags
    [Header("Camera flags")]
    public bool bloomEnabled = true;
    public bool dofEnabled = true;
    public bool ambientocclusionEnabled = true;
    public bool lensAberrationEnabled = true;
    public bool tonemappingEnabled = true;
    public bool antialiasingEnabled = true;
    public bool shaftsEnabled = true;
    public bool blurEnabled = true;
    public bool motionblurEnabled = true;
    public bool globalFogEnabled = true;

    // Photo mode effect
    [Header("Photo Mode")]
    public bool isPhotoMode = false;
    /// <summary>
    /// Time scale applied while photo mode is on; the default 0 freezes gameplay until Interact
    /// toggles it.
    /// </summary>
    public float photoModeTimeScale = 0.0f;
    /// <summary>
    /// Time scale captured when photo mode starts and restored when it ends, then reset to 1.
    /// </summary>
    private float savedTimeScale = 1.0f;
    /// <summary>
    /// UI visibility captured when photo mode starts, so leaving photo mode restores it rather than
    /// always showing the UI.
    /// </summary>
    private bool uiEnabled = true;

    // Other flags
    [Header("Misc")]

    // Check if the camera has already been initialized
    public bool initialized = false;

    // Steadicam offsets helper
    public Transform helperTransform;
    /// <summary>
    /// Fraction of the helper offset applied each LateUpdate; at 0.1 the camera moves a tenth of
    /// the way toward its offset target per frame.
    /// </summary>
    public float steadicamInterpolationFactor = 0.1f;
    public Vector3 steadicamPosition;
    /// <summary>
    /// Handle to the running steadicam loop; each loop step replaces it with the next one, so
    /// stopping it always stops the latest step.
    /// </summary>
    private Coroutine steadicamCoroutine;

    // Culling distances for each layer
    public float[] cullingDistances = new float[32];

    // Whether or not the player has motion blur disabled.
    public bool motionEnabledOutsideCinematic = true;

    // ======================================================





    void Awake()
    {
    }




    void Start()
    {
        // Init runs before originalCameraType is stored, so the recorded type is the one Init just
        // forced rather than the inspector value.
        Init();
        originalCameraType = cameraType;
        LoadSettings();
    }
    
    /// <summary>
    /// Gathers the singletons and the effect components on this object, enables most effects, and
    /// forces a camera type. It sets initialized before choosing the type, so LoadSettings will not
    /// call it again.
    /// </summary>
    private void Init()
    {
        if (GARRINO.IsDebug()) Debug.Log("CameraSettings - Init - Start - " + Time.realtimeSinceStartup);
        // get instances
        gm = MonoSingleton<GameManager>.instance;
        settings = MonoSingleton<GameData>.instance;
        // get camera
        cam = GetComponent<Camera>();
        // With spherical culling, the per-layer distances are measured as distance from the
        // camera, not depth along its view axis.
        cam.layerCullSpherical = true;
        // karasu effect
        karasuFX = transform.GetComponent<CameraKarasuFX>();
        if (karasuFX != null) karasuFX.enabled = true;
        // shadow effect
        shadowsFX = transform.GetComponent<CameraShadowsFX>();
        if (shadowsFX != null) shadowsFX.enabled = true;
        // sun shafts
        sunShafts = transform.GetComponent<SunShafts>();
        if (sunShafts != null) sunShafts.enabled = true;
        // blur
        blur = transform.GetComponent<BlurOptimized>();
        // Blur is the only component here that starts disabled; the others are switched on and
        // then set again from saved settings in LoadSettings.
        if (blur != null) blur.enabled = false;
        // antialiasing
        antialiasing = transform.GetComponent<AntiAliasing>();
        if (antialiasing != null) antialiasing.enabled = true;
        // depth of field
        depthOfField = transform.GetComponent<DepthOfField>();
        if (depthOfField != null) depthOfField.enabled = true;
        // blur
        bloom = transform.GetComponent<Bloom>();
        if (bloom != null) bloom.enabled = true;
        // ambient oclusion
        ambientOcclusion = transform.GetComponent<AmbientOcclusion>();
        if (ambientOcclusion != null) ambientOcclusion.enabled = true;
        // lens aberration
        lensAberration = transform.GetComponent<LensAberrations>();
        if (lensAberration != null) lensAberration.enabled = true;
        // ssr
        ssr = transform.GetComponent<ScreenSpaceReflection>();
        if (ssr != null) ssr.enabled = true;
        // tonemapping
        tonemapping = transform.GetComponent<TonemappingColorGrading>();
        if (tonemapping != null) tonemapping.enabled = true;
        // stylistic fog
        stylisticFog = transform.GetComponent<StylisticFog>();
        if (stylisticFog != null) stylisticFog.enabled = true;
        // motion
        motion = transform.GetComponent<MotionBlur>();
        if (motion != null) motion.enabled = true;
        // tweak saturation
        SetSaturation(1.0f);
        // set initialized
        initialized = true;

        // select camera for scene type
        if (gm.levelState.currentSceneData.isGameScene)
        {
            // force is needed because cameraType may already hold this value from the inspector;
            // without it the early return in SelectCameraType would skip enabling the controller.
            SelectCameraType(CAMERA_TYPE.GAME, true);
        }
        else
        {
            SelectCameraType(CAMERA_TYPE.STATIC, true);
        }
        if (GARRINO.IsDebug()) Debug.Log("CameraSettings - Init - End - " + Time.realtimeSinceStartup);
    }



	/// <summary>
	/// Reapplies the culling array every frame, so edits to cullingDistances take effect on the
	/// next frame. In Unity a zero entry means that layer uses the far clip plane.
	/// </summary>
	void Update()
    {
        //Set our culling distances.
        cam.layerCullDistances = cullingDistances;

        // Toggle photo mode on/off
        if(gm.data.@global.enableFreeCamera && gm.playerInput.PhotoMode.WasPressed && !gm.consoleActive && !gm.InsideMenu() && gm.levelState.currentSceneData.isGameScene && gm.levelState.currentSceneData.sceneName != "LevelEditor2")
        {
            Debug.Log("Photo mode triggered.");
            // Photo mode toggles only when free camera is enabled in global data, no console or
            // menu is open, and the scene is a game scene other than the level editor.
            PhotoMode(!isPhotoMode);
        }

        // Update the camera type from the inspector if needed.
        if (originalCameraType != cameraType)
        {
            // Keeps originalCameraType matching any inspector change; the controller components
            // are not switched here.
            originalCameraType = cameraType;
        }

        if (isPhotoMode && !gm.consoleActive && !gm.InsideMenu() && gm.playerInput.Interact.WasPressed)
        {
            // While in photo mode, Interact sets Time.timeScale directly to 0 or 1. This bypasses
            // gm.SetTimeScale and ignores photoModeTimeScale.
            if (Time.timeScale == 0.0f)
            {
                Time.timeScale = 1.0f;
            }
            else
            {
                Time.timeScale = 0.0f;
            }
        }
    }

    /// <summary>
    /// Adds the helper's local offset on top of the position the controllers set this frame. Since
    /// the offset is blended in rather than stored, it carries into the next frame's movement.
    /// </summary>
    void LateUpdate()
    {


        // The reason we're using LateUpdate is to prevent these offsets from being wiped after the player controller or camera controller
        // update their localPosition.

        // This causes their change in position to get rolled over into the next Update and Lerp nicely.
        if(helperTransform != null)
        { 
            // With time stopped the offset is not applied, so a paused photo-mode camera does not
            // drift.
            if (Time.timeScale > 0.0f)
            {
                // Lerp toward position plus offset with factor t moves by offset times t. Example:
                // offset (2,0,0), factor 0.1, gives 0.2 units this frame.
                transform.position = Vector3.Lerp(transform.position, transform.position + helperTransform.localPosition, steadicamInterpolationFactor);
            }
        }
    }






    /// <summary>
    /// Selects a steadicam preset by number; 0 and any unknown value stop it. Any running loop and
    /// its tween are killed first, so presets never overlap.
    /// </summary>
    public void Steadicam(int type)
    {
        if (steadicamCoroutine != null)
        {
            StopCoroutine(steadicamCoroutine);
            steadicamCoroutine = null;
            DOTween.Kill("SteadicamMovement");
        }

        switch (type)
        {
            case 0: StopSteadicam(); break;
            // Each preset passes min and max seconds per drift and the largest offset per axis.
            // Preset 1 moves to a random point within ±1.5 on each axis every 1.0 to 1.25 seconds.
            case 1: steadicamCoroutine = StartCoroutine(SetupSteadicam(1.0f, 1.25f, 1.5f)); break;
            case 2: steadicamCoroutine = StartCoroutine(SetupSteadicam(0.9f, 1.2f, 2.0f)); break;
            case 3: steadicamCoroutine = StartCoroutine(SetupSteadicam(0.2f, 0.3f, 10.0f)); break;
            case 4: steadicamCoroutine = StartCoroutine(SetupSteadicam(0.3f, 0.6f, 4.0f)); break;
            default: StopSteadicam(); break;
        }
    }

    IEnumerator SetupSteadicam(float camShakeMinTime, float camShakeMaxTime, float camShakeMaxForce)
    {
        // The duration is random on each step, so the drift has no fixed rhythm.
        float steadicamInterpolationTime = UnityEngine.Random.Range(camShakeMinTime, camShakeMaxTime);
        Vector3 newPos = new Vector3(UnityEngine.Random.Range(-camShakeMaxForce, camShakeMaxForce), UnityEngine.Random.Range(-camShakeMaxForce, camShakeMaxForce), UnityEngine.Random.Range(-camShakeMaxForce, camShakeMaxForce));
        // Waits for the helper tween to finish; the "SteadicamMovement" id lets Steadicam and
        // StopSteadicam kill it mid-move.
        yield return helperTransform.DOLocalMove(newPos, steadicamInterpolationTime).SetEase(Ease.InOutSine).SetId("SteadicamMovement").WaitForCompletion();
        // Loops by starting a fresh coroutine with the same arguments and storing its handle,
        // instead of looping inside this one.
        steadicamCoroutine = StartCoroutine(SetupSteadicam(camShakeMinTime, camShakeMaxTime, camShakeMaxForce));
    }
    /// <summary>
    /// Stops the loop and any drift tween, then snaps the helper back to zero so LateUpdate adds no
    /// further offset.
    /// </summary>
    public void StopSteadicam()
    {
        if (steadicamCoroutine != null)
        {
            StopCoroutine(steadicamCoroutine);
            steadicamCoroutine = null;
        }
        DOTween.Kill("SteadicamMovement");
        // Writes to helperTransform without a null check, unlike LateUpdate.
        helperTransform.localPosition = Vector3.zero;
    }
    public void SetHelperTransformPosition(Vector3 localOffset)
    {
        helperTransform.localPosition = localOffset;
    }
    public Vector3 GetHelperTransformPosition()
    {
        return helperTransform.localPosition;
    }

    public void ShakeCamera(float strength)
    {
        ShakeCamera2(strength, 0.0f, 1.0f);
    }

    /// <summary>
    /// Shakes the helper transform, and through LateUpdate the camera, after an optional delay. The
    /// helper is zeroed first so the shake starts from no offset.
    /// </summary>
    public void ShakeCamera2(float strength, float delay, float duration)
    {
        helperTransform.localPosition = Vector3.zero;
        // The shake strength is five times the argument, so strength 0.4 gives a DOShakePosition
        // strength of 2 units.
        float time = 5.0f * strength;
        // Arguments are duration, strength, vibrato 30 and randomness 70. The "CameraShake" id
        // lets ShakeCameraStop and ResetHelperTransform cancel it.
        helperTransform.DOShakePosition(duration, time, 30, 70).SetDelay(delay).SetId("CameraShake");
    }

    /// <summary>
    /// Kills the shake tween but leaves the helper wherever the shake left it; ResetHelperTransform
    /// also zeroes it.
    /// </summary>
    public void ShakeCameraStop()
    {
        DOTween.Kill("CameraShake");
    }

    public void SlowMotionIn()
    {
        // Skipped in multiplayer unless a cinematic is playing, so one player cannot slow shared
        // time during gameplay.
        if (gm.GetIsMultiplayer() && !gm.gameCinematic)
        {
            return;
        }
        // Passes the current Time.timeScale and a target of 0.25 to the GameManager time-scale
        // animation.
        MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 0.25f, 0.001f, Ease.OutCubic, true);
    }

    public void SlowMotionOut()
    {
        if (gm.GetIsMultiplayer() && !gm.gameCinematic)
        {
            return;
        }
        MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, 1.0f, 0.001f, Ease.OutCubic, true);
    }

    /// <summary>
    /// Same as SlowMotionIn and SlowMotionOut but with a target scale given by the caller.
    /// </summary>
    public void SlowMotionInput(float timeScale)
    {
        if (gm.GetIsMultiplayer() && !gm.gameCinematic)
        {
            return;
        }

        
        MonoSingleton<GameManager>.instance.AnimateTimeScale(Time.timeScale, timeScale, 0.001f, Ease.OutCubic, true);
    }

    /// <summary>
    /// Kills the shake tween and zeroes the helper. A steadicam tween, if running, keeps moving it.
    /// </summary>
    public void ResetHelperTransform()
    {
        DOTween.Kill("CameraShake");
        helperTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Sets the global flag that Update checks before the photo-mode button can toggle photo mode.
    /// </summary>
    public void EnablePhotoMode(bool b)
    {
        gm.data.@global.enableFreeCamera = b;
    }

    public void PhotoMode(bool b)
    {
        // Repeated calls with the same value return here, so the saved camera type, time scale and
        // UI state are not overwritten with photo-mode values.
        if (isPhotoMode == b) return;

        isPhotoMode = b;
        if (isPhotoMode)
        {
            // Stored in its own slot, separate from free and static mode, so these modes keep
            // independent restore targets.
            tempCameraType = cameraType;
            Debug.Log("Photo Mode Enabled");
            SelectCameraType(CAMERA_TYPE.FREE);
            // The current time scale is captured before photoModeTimeScale is applied, so leaving
            // photo mode can restore it.
            savedTimeScale = Time.timeScale;
            gm.SetTimeScale(photoModeTimeScale);
            uiEnabled = settings.@global.enableUI;
            // The UI state was read from settings before hiding the UI, so hiding it here does not
            // change what gets restored.
            gm.EnableUI(false);
        }
        else
        {
            Debug.Log("Photo Mode Disabled");
            // Restores the camera type held before photo mode, then the saved time scale and UI
            // state.
            SelectCameraType(tempCameraType);
            gm.SetTimeScale(savedTimeScale);
            savedTimeScale = 1.0f;
            gm.EnableUI(uiEnabled);
        }
    }


    /// <summary>
    /// Switches to the free camera and back. Unlike PhotoMode, it does not guard against repeated
    /// calls: enabling twice stores FREE as the type to restore.
    /// </summary>
    public void EnableFreeMode(bool b) {

        if(b)
        {
            // Disabling without an earlier enable restores tempCameraType2's default, which is
            // GAME, the first enum value.
            tempCameraType2 = cameraType;
            Debug.Log("Free Mode Enabled");
            SelectCameraType(CAMERA_TYPE.FREE);
        }
        else
        {
            Debug.Log("Free Mode Disabled");
            SelectCameraType(tempCameraType2);
        }
    }


    /// <summary>
    /// Same pattern as EnableFreeMode but with STATIC and its own restore slot.
    /// </summary>
    public void EnableCamStaticMode(bool b)
    {
        if (b)
        {
            tempCameraType3 = cameraType;
            Debug.Log("Static Mode Enabled");
            SelectCameraType(CAMERA_TYPE.STATIC);
        }
        else
        {
            Debug.Log("Static Mode Disabled");
            SelectCameraType(tempCameraType3);
        }
    }


    // Update the settings for a specific camera
    private void UpdateTypeComponents()
    {
        // Applies the current cameraType: enables its controller, disables the others, sets
        // cameraCurrent and sets depth of field and motion blur. It is also called directly by
        // LoadSettings, which bypasses SelectCameraType's early return.
        switch (cameraType)
        {
            case CAMERA_TYPE.GAME:

                // ResetFOV runs before cameraController is fetched. If that field is still null,
                // GetDesiredFOV returns the cinematic FOV instead of the in-game one.
                ResetFOV();

                // GET CAMERA CONTROLLER
                cameraController = transform.GetOrAddComponent<CameraController>();
                cameraController.enabled = true;

                if (cameraVR)
                {
                    cameraVR.enabled = false;
                }
                if (cameraFree)
                {
                    cameraFree.enabled = false;
                }

                // The in-game camera uses the medium depth-of-field preset focused on the player.
                if (depthOfField)
                {
                    SetDOFMediumSize();
                    SetDOFFocusOnAragami();
                }
                if (motion)
                {
                    // Follows the player's motion blur preference from SetMotionBlur, not a fixed
                    // value.
                    motion.enabled = motionEnabledOutsideCinematic;
                }

                // Remembered so SelectCameraType can disable this controller on the next switch.
                cameraCurrent = cameraController;
                break;
            case CAMERA_TYPE.FREE:
                ResetFOV();
                cameraFree = transform.GetOrAddComponent<ExtendedFlyCam>();
                cameraFree.enabled = true;

                if (cameraVR)
                {
                    cameraVR.enabled = false;
                }
                if (cameraController)
                {
                    cameraController.enabled = false;
                }

                cameraCurrent = cameraFree;

                if (depthOfField)
                {
                    ClearDOFFocus();
                }
                if (motion)
                {
                    motion.enabled = motionEnabledOutsideCinematic;
                }
                break;
            case CAMERA_TYPE.VR:
                ResetFOV();
                cameraVR = transform.GetOrAddComponent<TouchCamera>();
                cameraVR.enabled = true;

                if (cameraController)
                {
                    cameraController.enabled = false;
                }
                if (cameraFree)
                {
                    cameraFree.enabled = false;
                }
                
                cameraCurrent = cameraVR;
                if (depthOfField)
                {
                    ClearDOFFocus();
                }
                break;
            // Also reached when a non-game scene is loaded. No controller drives the camera, and
            // cameraCurrent becomes null so the next switch has nothing to disable.
            case CAMERA_TYPE.STATIC:
                ResetFOV();
                if (cameraController)
                {
                    cameraController.enabled = false;
                }
                if (cameraFree)
                {
                    cameraFree.enabled = false;
                }
                if (cameraVR)
                {
                    cameraVR.enabled = false;
                }
                if (depthOfField)
                {
                    ClearDOFFocus();
                    // Focus is cleared, then the close-range preset is tweened in over half a
                    // second.
                    SetDOFCloseRange();
                }
                if (motion)
                {
                    // Motion blur is forced off in static mode, ignoring
                    // motionEnabledOutsideCinematic. The VR case leaves motion blur as it was.
                    motion.enabled = false;
                }
                cameraCurrent = null;
                break;
        }
    }

    // Select camera type
    public void SelectCameraType(CAMERA_TYPE type, bool force = false)
    {
        // Returns without changes when the type is unchanged, unless force is set.
        if (cameraType == type && !force) return;

        // disable old camera
        if (cameraCurrent) cameraCurrent.enabled = false;

        // select new type
        cameraType = type;

        // select new camera
        UpdateTypeComponents();
    }

    public void StartFlashbackEffectAragami()
    {
        
    }

    public void CleanFlashbackEffectAragami()
    {
        
    }

    public void StopFlashbackEffectAragami()
    {
        
    }

    public void StartFlashbackEffectYamiko()
    {
        
    }

    public void StopFlashbackEffectYamiko()
    {
        
    }





    /********************************************************/
    /*                       EFFECTS                        */
    /********************************************************/

    // Saturation
    public float GetSaturation()
    {
        // When tonemapping is missing, a neutral 1 is returned with a warning.
        if(tonemapping==null)
        {
            Debug.LogWarning("Tonemapping component not found");
            return 1.0f;
        }

        // The settings are read into a local, changed, and assigned back to
        // tonemapping.colorGrading in SetSaturation and SetGamma; the assignment back is what
        // hands the change to the component.
        TonemappingColorGrading.ColorGradingSettings colorGradingSettings = tonemapping.colorGrading;
        return colorGradingSettings.basics.saturation;
    }


    // Saturation
    public void SetSaturation(float value)
    {
        if (tonemapping == null)
        {
            Debug.LogWarning("Tonemapping component not found");
            return;
        }

        TonemappingColorGrading.ColorGradingSettings colorGradingSettings = tonemapping.colorGrading;
        colorGradingSettings.basics.saturation = value;
        tonemapping.colorGrading = colorGradingSettings;
    }

    // Get Gamma
    public float GetGamma()
    {
        if (tonemapping == null)
        {
            Debug.LogWarning("Tonemapping component not found");
            return 1.0f;
        }

        TonemappingColorGrading.ColorGradingSettings colorGradingSettings = tonemapping.colorGrading;
        return colorGradingSettings.basics.gamma;
    }

    // Set Gamma
    public void SetGamma(float value)
    {
        // Gamma is clamped to 0..2 before the null check, so 2.5 becomes 2.0.
        value = Mathf.Clamp(value, 0.0f, 2.0f);
        if (tonemapping == null)
        {
            Debug.LogWarning("Tonemapping component not found");
            return;
        }

        TonemappingColorGrading.ColorGradingSettings colorGradingSettings = tonemapping.colorGrading;
        colorGradingSettings.basics.gamma = value;
        tonemapping.colorGrading = colorGradingSettings;
    }



    // Antialiasing
    public void SetAntialiasing(bool enableFX)
    {
        // Each effect setter stores the requested flag first, then forces it to false when the
        // component is missing, so SaveCurrentConfig saves false for absent effects.
        antialiasingEnabled = enableFX;

        if (antialiasing == null)
        {
            Debug.LogWarning("Antialiasing component not found");
            antialiasingEnabled = false;
            return;
        }

        antialiasing.enabled = enableFX;
        // Resets the antialiasing method to the first method whenever antialiasing is applied.
        antialiasing.method = 0;
    }

    // Bloom
    public void SetBloom(bool enableFX)
    {
        bloomEnabled = enableFX;

        if (bloom == null)
        {
            Debug.LogWarning("Bloom component not found");
            bloomEnabled = false;
            return;
        }

        bloom.enabled = enableFX;
    }

	// Sun Shafts
	public void SetMoonShafts(bool enableFX)
	{
		shaftsEnabled = enableFX;

		if (sunShafts == null)
		{
			Debug.LogWarning("SunShafts component not found");
			shaftsEnabled = false;
			return;
		}
        sunShafts.enabled = enableFX;
        
        // Shaft parameters are fixed values set on every call, so any inspector tuning is replaced
        // when settings load.
        sunShafts.screenBlendMode = SunShafts.ShaftsScreenBlendMode.Add;
        sunShafts.resolution = SunShafts.SunShaftsResolution.Low;
        sunShafts.sunColor = Constants.FX_SHAFTS_COLOR;
        sunShafts.maxRadius = 0.19999999f;
        sunShafts.sunShaftIntensity = 1.0f;
        sunShafts.sunShaftBlurRadius = 3.0f;
        sunShafts.radialBlurIterations = 2;
        // The shaft source is looked up by the name "MoonQuad" only when none is assigned. If no
        // such object exists, the source stays null.
        if (sunShafts.sunTransform == null)
        {
            GameObject moonQuad = GameObject.Find("MoonQuad");
            if (moonQuad != null)
            {
                sunShafts.sunTransform = moonQuad.transform;
            }
        }
    }




    // Depth Of Field
    public void SetDepthOfField(bool enableFX)
    {
        // Setting the flag also restarts the medium preset tween, even when the effect is being
        // disabled.
        dofEnabled = enableFX;

        if (depthOfField == null)
        {
            Debug.Log("DepthOfField component not found");
            dofEnabled = false;
            return;
        }

        depthOfField.enabled = enableFX;
        SetDOFMediumSize();
    }

    // Ambient Oclulsion
    public void SetAmbientOcclusion(bool enableFX)
    {
        ambientocclusionEnabled = enableFX;

        if (ambientOcclusion == null)
        {            
            Debug.LogWarning("AmbientOcclusion Component not found");
            ambientocclusionEnabled = false;
            return;
        }

        ambientOcclusion.enabled = ambientocclusionEnabled;
    }

    // Motion Blur
    public void SetMotionBlur(bool enableFX)
    {
        // Also updates motionEnabledOutsideCinematic, the value the GAME and FREE modes apply to
        // motion blur when switching.
        motionblurEnabled = enableFX;
        if (motion == null)
        {
            Debug.LogWarning("Motion component not found");
            motionblurEnabled = false;
            motionEnabledOutsideCinematic = false;
            return;
        }

        motion.enabled = enableFX;
        motionEnabledOutsideCinematic = enableFX;
    }


    // set DOF focus
    public void SetDOFFocus(Transform t)
    {
        // A null transform clears the focus instead of assigning null directly.
        if (depthOfField == null) return;

        if (t == null)
        {
            ClearDOFFocus();
        }
        else
        {
            depthOfField.focus.transform = t;
        }
    }

    /// <summary>
    /// Sets all focus values at once with no tween, unlike the preset methods.
    /// </summary>
    public void SetDOFParams(Transform focalTransform, float focalPlane, float fStops, float rangeAdjust = 0.75f)
    {
        if (depthOfField == null) return;
        depthOfField.focus.transform = focalTransform;
        depthOfField.focus.plane = focalPlane;
        depthOfField.focus.fStops =fStops;
        depthOfField.focus.rangeAdjustment = rangeAdjust;
    }

    // set values for close Death or controller to thorolight
    public void SetDOFCloseRange()
    {
        if (depthOfField == null) return;
        // Presets tween plane and f-stops over 0.5 seconds but set range adjustment instantly.
        // Close is 0.18 and 14.3, medium 0.21 and 15, long 0.3 and 20.
        DOTween.To(() => depthOfField.focus.plane, x => depthOfField.focus.plane = x, 0.18f, 0.5f);
        DOTween.To(() => depthOfField.focus.fStops, x => depthOfField.focus.fStops = x, 14.3f, 0.5f);
        depthOfField.focus.rangeAdjustment = 0.75f;
    }

    // set values for mid DOF effect for throwable objects and mid distance camera angles
    public void SetDOFMediumSize()
    {
        if (depthOfField == null) return;
        DOTween.To(() => depthOfField.focus.plane, x => depthOfField.focus.plane = x, 0.21f, 0.5f);
        DOTween.To(() => depthOfField.focus.fStops, x => depthOfField.focus.fStops = x, 15.0f, 0.5f);
        depthOfField.focus.rangeAdjustment = 0.75f;
    }

    // set values for the statue. long ooff screen camera angles
    public void SetDOFLongRange()
    {
        if (depthOfField == null) return;
        DOTween.To(() => depthOfField.focus.plane, x => depthOfField.focus.plane = x, 0.3f, 0.5f);
        DOTween.To(() => depthOfField.focus.fStops, x => depthOfField.focus.fStops = x, 20.0f, 0.5f);
        depthOfField.focus.rangeAdjustment = 0.75f;
    }

    // set focus onto an object
    public void SetDOFFocusByName(string name)
    {
        if (depthOfField == null) return;
        // GameObject.Find searches active objects by name; if nothing is found, focus is left
        // unchanged.
        GameObject objTemp = GameObject.Find(name);
        if (objTemp == null) return;

        depthOfField.focus.transform = objTemp.transform;
    }

    // set focus onto the player
    public void SetDOFFocusOnAragami()
    {
        if (depthOfField == null) return;
        // If GameManager has no player object, the focus is left unchanged.
        GameObject objTemp = gm.GetPlayer();
        if (objTemp == null) return;

        depthOfField.focus.transform = objTemp.transform;
    }

    // set focus onto yamiko
    public void SetDOFFocusOnYamiko()
    {
        if (depthOfField == null) return;
        GameObject objTemp = gm.GetYamiko();
        if (objTemp == null) return;

        depthOfField.focus.transform = objTemp.transform;
    }

    // clear focus target
    public void ClearDOFFocus()
    {
        if (depthOfField == null) return;
        // With no transform, the effect uses its plane and f-stop values.
        depthOfField.focus.transform = null;
    }



    // Fix the render settings for stronger light maps.
    public void FixRenderSettings()
    {
        // Forces flat ambient light and a skybox reflection source on every settings load,
        // replacing whatever the scene set.
        RenderSettings.ambientMode = AmbientMode.Flat;
        // Mid grey ambient: 164/255 is about 0.64 on each channel.
        RenderSettings.ambientLight = new Color(164f/255f, 164f/255f, 164f/255f);
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;
        RenderSettings.reflectionIntensity = 1;
        RenderSettings.reflectionBounces = 1;
        RenderSettings.ambientIntensity = 1;
    }



    /********************************************************/
    /*               Initialization & Cleanup               */
    /********************************************************/

    public void LoadSettings()
    {
        // Init runs first if needed, so settings can be applied even before Start has run.
        if (!initialized)
        {
            Init();
        }
        if (GARRINO.IsDebug()) Debug.Log("CameraSettings - LoadSettings - Start - " + Time.realtimeSinceStartup);
        // config
        Screen.SetResolution(settings.local.display_resolution_x, settings.local.display_resolution_y, settings.local.display_fullScreen, settings.local.display_refresh);
        // The saved vSync value goes straight to QualitySettings.vSyncCount, after the resolution
        // call just above.
        QualitySettings.vSyncCount = settings.local.display_vSync;
        FixRenderSettings();
        SetAntialiasing(settings.local.display_antialiasing);
        SetBloom(settings.local.display_bloom);
        SetMoonShafts(settings.local.display_shafts);
        SetDepthOfField(settings.local.display_dof);
        SetAmbientOcclusion(settings.local.display_ambientocclusion);
        SetGamma(settings.local.display_gamma);
        SetMotionBlur(settings.local.display_motion);
        //Setup culling distances for each layer.
        cullingDistances = new float[32];
        // The array is rebuilt, so only layers 22 and 30 get a limit and all other layers fall
        // back to the far plane. Example: detail distance 40 culls layer 22 at 60 and layer 30 at
        // 40.
        cullingDistances[22] = settings.local.display_detail_distance * 1.5f;
        cullingDistances[30] = settings.local.display_detail_distance;
        // Applied at once here as well as every frame in Update.
        cam.layerCullDistances = cullingDistances;

        // Sets the FOV for the current type, then reapplies the type components so depth of field
        // and motion blur match the newly loaded flags.
        ResetFOV();

        UpdateTypeComponents();
        if (GARRINO.IsDebug()) Debug.Log("CameraSettings - LoadSettings - End - " + Time.realtimeSinceStartup);
    }




    // save graphic settings on the menu
    public void SaveCurrentConfig(int force_res_x = -1, int force_res_y = -1, int force_refresh = -1, int force_full_screen = -1)
    {
        Debug.Log("Applying changes and saving...");
        // config
        Debug.Log("Saving Graphic Settings");
        // vSync is stored as 0 or 1, so a vSyncCount of 2 is saved as 1.
        if (QualitySettings.vSyncCount > 0) settings.local.display_vSync = 1;
        else settings.local.display_vSync = 0;
        // Saves the flags kept by the effect setters, not the enabled state of the components
        // themselves.
        settings.local.display_antialiasing = antialiasingEnabled;
        settings.local.display_bloom = bloomEnabled;
        settings.local.display_dof = dofEnabled;
        settings.local.display_shafts = shaftsEnabled;
        settings.local.display_ambientocclusion = ambientocclusionEnabled;
        settings.local.display_gamma = GetGamma();
        //settings.local.display_detail is set from the options menu on the ui
        settings.SaveLocalSettings(true);
    }

    /// <summary>
    /// Returns the same GameData instance cached in Init; null until Init has run.
    /// </summary>
    public GameData GetSettings()
    {
        return settings;
    }

    /********************************************************/
    /*                Camera Settings                       */
    /********************************************************/

    public void SetFieldOfView(float newFieldOfView)
    {
        // Used as the setter target of the FOV tweens in FocusEffect.
        cam.fieldOfView = newFieldOfView;
    }


    public void FocusEffect(float originalFov, float newFov, float blur, float duration, float delay, float speed = 0.5f, Ease easeIn = Ease.InQuad, Ease easeOut = Ease.OutQuad, bool ignoreIfActive = false)
    {
        // With ignoreIfActive, any running "FOV" tween blocks a new focus effect instead of being
        // replaced.
        if (ignoreIfActive && DOTween.IsTweening("FOV"))
        {
            return;
        }

        // The whole effect is skipped when the global focus-effect option is off.
        if (!settings.@global.enableFocusEffect)
        {
            return;
        }

        // Existing blur and FOV tweens are killed so two focus effects never fight over the same
        // values.
        DOTween.Kill("BLUR");
        DOTween.Kill("FOV");
        // SetUpdate(false) keeps these tweens on scaled time, so they pause while Time.timeScale
        // is 0.
        DOTween.To(SetFieldOfView, originalFov, newFov, speed).SetDelay(delay).SetEase(easeIn).SetId("FOV").SetUpdate(false);
        if (duration > 0)
        {
            // The return leg starts after delay plus duration and goes back to the FOV computed
            // now. Example: delay 0.2, speed 0.5, duration 1 zooms over 0.2 to 0.7 seconds and
            // returns over 1.2 to 1.7 seconds.
            DOTween.To(SetFieldOfView, newFov, GetDesiredFOV(), speed).SetDelay(delay + duration).SetEase(easeOut).SetId("FOV").SetUpdate(false);
        }
        // The vignette blur follows the same timing as the FOV. With duration 0 both stay at their
        // new values until something else resets them.
        DOTween.To(() => lensAberration.vignette.blur, x => lensAberration.vignette.blur = x, blur, speed).SetDelay(delay).SetEase(easeIn).SetId("BLUR").SetUpdate(false);
        if (duration > 0)
        {
            DOTween.To(() => lensAberration.vignette.blur, x => lensAberration.vignette.blur = x, 0.0f, speed).SetDelay(delay + duration).SetEase(easeOut).SetId("BLUR").SetUpdate(false);
        }
    }

    public void TriggerKarasuFX(float time, Ease easeType, float from, float to, float delay)
    {
        // Tweens the material's _WaveRange from one value to another, then sets it to 0 when the
        // tween completes.
        DOTween.To(SetKarasuFXRange, from, to, time).SetEase(easeType).SetDelay(delay).OnComplete(ClearKarasuFXRange);
    }

    public void SetKarasuFXRange(float x)
    {
        // Writes straight to the karasu material; there is no null check on the component.
        karasuFX.material.SetFloat("_WaveRange", x);
    }

    public void ClearKarasuFXRange()
    {
        karasuFX.material.SetFloat("_WaveRange", 0.0f);
    }


    /// <summary>
    /// Gets the desired fov based on various conditions as they arise.
    /// </summary>
    /// <returns></returns>
    public float GetDesiredFOV()
    {
        // Static, free, and any mode without a camera controller use the cinematic FOV. Otherwise
        // the in-game FOV is used with per-state additions.
        if (cameraType == CAMERA_TYPE.STATIC || cameraType == CAMERA_TYPE.FREE || cameraController == null){
            return settings.local.display_fov_cinematic;
        } else {
            float f = settings.local.display_fov_ingame;
            //if in the game camera and the player is sprinting or aiming then widen the view
            if (cameraController.playerController != null)
            {
                // Each condition adds 5 degrees. Example: in-game 60 while sprinting and aiming
                // gives 70.
                if (cameraController.playerController.IsSprinting()) f += 5.0f;
                if (cameraController.playerController.aimingValid) f += 5.0f;
            }
            return f;
        }
    }

    public void ResetFOV()
    {
        // Applies immediately with no tween.
        cam.fieldOfView = GetDesiredFOV();
    }

    public void ResetFOVPreCineSafe()
    {
        // Kills pending focus tweens first, so a late return leg cannot override the cinematic FOV
        // or the zero blur.
        DOTween.Kill("BLUR");
        DOTween.Kill("FOV");
        cam.fieldOfView = settings.local.display_fov_cinematic;
        lensAberration.vignette.blur = 0f;
    }


    public void SetFovGameplay(float x)
    {
        // Saves the value but applies it to the camera only in GAME mode; other modes pick it up
        // the next time ResetFOV runs in GAME.
        settings.local.display_fov_ingame = x;
        if (cameraType == CAMERA_TYPE.GAME)
        {
            cam.fieldOfView = x;
        }
    }

    public void SetFovCinematic(float x)
    {
        settings.local.display_fov_cinematic = x;
        // Applies immediately only in STATIC or FREE mode; VR mode gets neither FOV here.
        if (cameraType == CAMERA_TYPE.STATIC || cameraType == CAMERA_TYPE.FREE)
        {
            cam.fieldOfView = x;
        }
    }


    /// <summary>
    /// Vignette presets chosen by SetVignetteMode; each enabled preset tweens colour and radius
    /// over half a second.
    /// </summary>
    public enum VIGNETTE_MODE
    {
        DISABLED,
        NORMAL,
        SHADOW,
        LIGHT
    };

    public void SetVignetteMode(VIGNETTE_MODE mode)
    {
        // When global vignetting effects are off, nothing changes, not even DISABLED, so the
        // vignette keeps its current state.
        if(!settings.@global.enableVignettingEffects)
        {
            return;
        }

        switch (mode)
        {
            case VIGNETTE_MODE.DISABLED:
                // DISABLED turns the vignette off at once without tweening its colour or radius
                // back.
                lensAberration.vignette.enabled = false;
                break;
            case VIGNETTE_MODE.NORMAL:
                lensAberration.vignette.enabled = true;
                // NORMAL and SHADOW both use black; SHADOW tightens the radius to 0.75 instead of
                // 0.95.
                DOTween.To(() => lensAberration.vignette.color, x => lensAberration.vignette.color = x, Color.black, 0.5f);
                DOTween.To(() => lensAberration.vignette.radius, x => lensAberration.vignette.radius = x, 0.95f, 0.5f);
                break;
            case VIGNETTE_MODE.LIGHT:
                lensAberration.vignette.enabled = true;
                // LIGHT keeps the 0.95 radius but tints toward a dark, non-black colour instead of
                // black.
                DOTween.To(() => lensAberration.vignette.color, x => lensAberration.vignette.color = x, new Color(19f/255, 19f/255, 0 ), 0.5f);
                DOTween.To(() => lensAberration.vignette.radius, x => lensAberration.vignette.radius = x, 0.95f, 0.5f);
                break;
            case VIGNETTE_MODE.SHADOW:
                lensAberration.vignette.enabled = true;
                DOTween.To(() => lensAberration.vignette.color, x => lensAberration.vignette.color = x, Color.black, 0.5f);
                DOTween.To(() => lensAberration.vignette.radius, x => lensAberration.vignette.radius = x, 0.75f, 0.5f);
                break;
        }
    }
}
