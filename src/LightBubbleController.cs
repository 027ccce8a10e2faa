/*
 * A light hazard shield that reports touches and generator disconnection through static events
 * shared by every bubble. Enable and Disable fade the shield material's _Factor between its Awake
 * value and 0 over one second and start or stop the looping orb sound; while disabled, touches
 * raise nothing.
 */
using DG.Tweening;
using UnityEngine;

public class LightBubbleController : LightHazard {

    public delegate void LightBubbleTouched();
    public static event LightBubbleTouched OnLightBubbleTouched;
    public delegate void LightBubbleDisabled();
    public static event LightBubbleTouched OnLightBubbleDisabled;

    public bool disabled;
    public GameObject shield;
    bool _isPlaying;

    private Material shieldMaterial;
    private float baseFactor;

    public override void Awake(){
        base.Awake();

        disabled = false;

        // Reading .material gives this renderer its own material instance, so fading one bubble
        // does not change the others.
        shieldMaterial = shield.GetComponent<MeshRenderer>().material;
        baseFactor = shieldMaterial.GetFloat("_Factor");
    }

    void OnDestroy(){
    }

    protected override void DoTriggerEnter(Collider c) {
        base.DoTriggerEnter(c);

        if(disabled){
            return;
        }

        if (c.gameObject.tag == "Player"){
            if(!c.gameObject.GetComponent<PlayerController>().leaping){
                if(OnLightBubbleTouched != null){
                    OnLightBubbleTouched();
                }
            }
        }
    }

    public void Enable(float time){
        disabled = false;
        DOTween.To(x => SetFactor(x), GetFactor(), baseFactor, 1f).SetEase(Ease.OutCubic);

        // _isPlaying keeps repeated Enable calls from posting the loop event again; Disable clears
        // it.
        if(!_isPlaying){
            MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/LightOrb/Loop", gameObject);
            _isPlaying = true;
        }
    }

    public void Disable(float time){
        disabled = true;
        DOTween.To(x => SetFactor(x), GetFactor(), 0f, 1f).SetEase(Ease.OutCubic);
        _isPlaying = false;
        MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/LightOrb/Close", gameObject);
        MonoSingleton<AudioManager>.instance.PostEvent("ActionEvent/LightOrb/Loop", AudioManager.EventAction.Stop, gameObject);
    }

    /// <summary>
    /// Only raises the event; turning the bubble off is left to whoever handles it.
    /// </summary>
    protected override void Disconnection(LightGenerator g){
        if(OnLightBubbleDisabled != null){
            OnLightBubbleDisabled();
        }
    }

    void SetFactor(float value){
        shieldMaterial.SetFloat("_Factor", value);
    }

    float GetFactor(){
        return shieldMaterial.GetFloat("_Factor");
    }
}
