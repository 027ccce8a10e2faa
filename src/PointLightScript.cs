/*
 * Switches a light between on and off. It tweens its intensity with DOTween, posts a play or stop
 * audio event on its parent, adds or removes the Light in LevelState.levelLights in game scenes,
 * and toggles attached particle emission and a glowing paper material. Start applies isOn with
 * force so the first state takes effect. updatingLightStatus is true while an intensity tween
 * runs, and OnCompleteUpdateLight clears it and sets the LightRadiusSinus flicker to match the
 * final intensity.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PointLightScript : MonoBehaviour
{
    public List<ParticleSystem> particleSystems;
    public bool isOn = true;
    LightRadiusSinus radiusSinus;
    Light myLight;
    public ShadowSystemsController.HiddenStatus lightHiddenStatus = ShadowSystemsController.HiddenStatus.LIGHT;
    float originalIntensity;
    public string fabricAudioEvent;
    bool radiusSinusEnabledOriginally;

    //we need update light status because scene data references the lights themselves, and the data is loaded at the start
    public bool updatingLightStatus = false;
    bool originalState;

    public MeshRenderer paperRenderer;
    public bool ignoreShadows = false;
    float paperMaterialIntensity = 50f;

    /// <summary>
    /// Reading paperRenderer.material gives the renderer its own material copy, which is destroyed
    /// here along with the object.
    /// </summary>
    private void OnDestroy()
    {
        if (paperRenderer)
            DestroyImmediate(paperRenderer.material);
    }

    void Awake()
    {
        myLight = this.GetComponent<Light>();
        // This Awake intensity is the level TurnOn tweens back to, unless SetOriginalIntensity
        // replaces it.
        originalIntensity = myLight.intensity;
        radiusSinus = this.GetComponent<LightRadiusSinus>();

        if (radiusSinus)
            radiusSinusEnabledOriginally = radiusSinus.enabled;
    }

    public void SetOriginalIntensity(float intensity)
    {
        originalIntensity = intensity;
    }

    public void AddShuriken(ParticleSystem p)
    {
        // Builds the list on first use and ignores a particle system that is already in it.
        if (particleSystems == null)
            particleSystems = new List<ParticleSystem>();
        if (!particleSystems.Contains(p))
            particleSystems.Add(p);
    }

    void Start()
    {
        // With no Light, or a disabled one, only the effects are faded out; isOn, audio and
        // levelLights are left as they are.
        if (myLight == null || !myLight.enabled)
        {
            TurnOffEffects(0.2f);
            return;
        }
        if (fabricAudioEvent == null)
            fabricAudioEvent = "Environment/Lanterns";

        // Passing force lets the first call run even though isOn already equals the target state.
        originalState = isOn;
        if (originalState)
            TurnOn(.1f, true);
        if (!originalState)
            TurnOff(0, true);
    }

    public void TurnOff()
    {
        TurnOff(.2f);
    }
    public void TurnOn()
    {
        TurnOn(.2f);
    }

    public void TurnOff(float time, bool force = false)
    {
        // Without force, turning off a light that is already off does nothing.
        if (!isOn && !force)
            return;
        updatingLightStatus = true;
        // Event names of two characters or fewer post no audio.
        if (fabricAudioEvent.Length > 2)
            MonoSingleton<AudioManager>.instance.PostEvent(fabricAudioEvent, AudioManager.EventAction.Stop, transform.parent.gameObject);

        if (radiusSinus)
            radiusSinus.TurnOff();

        // levelLights is only changed in game scenes, so that list holds the lights that are on.
        if (MonoSingleton<LevelState>.instance.currentSceneData.isGameScene && myLight != null)
            MonoSingleton<LevelState>.instance.levelLights.Remove(myLight);

        // A tween starts only when intensity is not already 0. Its completion updates the flicker
        // and clears updatingLightStatus; without a tween the flag is cleared at once.
        if (myLight != null && myLight.intensity != 0) {
            DOTween.Kill(this.gameObject);
            myLight.DOIntensity(0, time).OnComplete(OnCompleteUpdateLight).SetEase(Ease.Linear);
        }
        else
            updatingLightStatus = false;

        // Effects change only on a real on-to-off transition. A forced TurnOff on a light that is
        // already off skips them.
        if (isOn)
            TurnOffEffects(time);
        isOn = false;
    }

    public void TurnOffEffects(float time)
    {
        foreach (ParticleSystem curParticleSystem in particleSystems)
        {
            if (curParticleSystem == null)
                continue;

            curParticleSystem.EnableEmission(false);
        }

        // The paper material prefers _Power and falls back to fading _EmissiveColor; if it has
        // neither, the paper is left as it is.
        if (paperRenderer && paperRenderer.material.HasProperty("_Power"))
            paperRenderer.material.DOFloat(0, "_Power", time);
        else if (paperRenderer && paperRenderer.material.HasProperty("_EmissiveColor"))
            paperRenderer.material.DOFade(0, "_EmissiveColor", time);
    }

    public void TurnOn(float time, bool force = false)
    {
        if (isOn && !force)
            return;
        updatingLightStatus = true;
        if (fabricAudioEvent.Length > 2)
            MonoSingleton<AudioManager>.instance.PostEvent(fabricAudioEvent, AudioManager.EventAction.Play, transform.parent.gameObject);

        if (MonoSingleton<LevelState>.instance.currentSceneData.isGameScene && myLight != null)
            MonoSingleton<LevelState>.instance.levelLights.Add(myLight);

        // For example, with originalIntensity 2 and intensity 0, the light tweens linearly to 2
        // over time seconds. If it is already at 2, no tween runs and the flag clears at once.
        if (myLight != null && myLight.intensity != originalIntensity)
        {
            DOTween.Kill(this.gameObject);
            myLight.DOIntensity(originalIntensity, time).OnComplete(OnCompleteUpdateLight).SetEase(Ease.Linear);
        }
        else
            updatingLightStatus = false;

        // Effects turn on only when the light was off before, mirroring TurnOff.
        if (!isOn)
            TurnOnEffects(time);
        isOn = true;
    }

    public void TurnOnEffects(float time)
    {
        foreach (ParticleSystem curParticleSystem in particleSystems)
        {
            if (curParticleSystem == null)
                continue;

            curParticleSystem.EnableEmission(true);
        }

        if (paperRenderer && paperRenderer.material.HasProperty("_Power"))
            paperRenderer.material.DOFloat(paperMaterialIntensity, "_Power", time);
        else if (paperRenderer && paperRenderer.material.HasProperty("_EmissiveColor"))
            paperRenderer.material.DOFade(paperMaterialIntensity, "_EmissiveColor", time);
    }

    public void SetLightValue(float v)
    {
        if (myLight == null)
            return;
        myLight.intensity = v;
    }

    //this is required because the scene data will be read per-frame, calculating the lights and their intensity value
    public void OnCompleteUpdateLight()
    {
        // The flicker is re-enabled only if it was enabled at Awake; a light ending at intensity 0
        // has it turned off.
        if (myLight != null && myLight.intensity > 0)
        {
            if (radiusSinus && radiusSinusEnabledOriginally)
                radiusSinus.enabled = true;
        }
        else
        {
            if (radiusSinus)
                radiusSinus.TurnOff();
        }
            updatingLightStatus = false;
    }
}
