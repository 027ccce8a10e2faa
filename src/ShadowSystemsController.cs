using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ParticlePlayground;

/// <summary>
/// The player's shadow side: whether the player is hidden (light, natural shadows, magic shadows,
/// invisible), the shadow energy and the Ki of each technique on the power wheel, the shadow leap,
/// Kage, Shinen's victims and the shadow particles.
/// </summary>
public class ShadowSystemsController : MonoBehaviour
{
    #region Types

    public enum HiddenStatus
    {
        NONE,
        LIGHT,
        SHADOWS_NATURAL,
        SHADOWS_MAGIC,
        INVISIBLE
    }

    /// <summary>
    /// One technique of the power wheel and the uses (Ki) left for it.
    /// </summary>
    [Serializable]
    public class ShadowTechnique
    {
        public SkillData skill;
        public int uses;

        public SkillData.ShadowPowerID GetPowerID()
        {
            return skill != null ? skill.shadowPowerID : SkillData.ShadowPowerID.None;
        }

        public bool HasUses()
        {
            return uses > 0;
        }

        public int MaxUses()
        {
            return skill != null ? skill.kiMaxUses : 0;
        }
    }

    #endregion

    #region Fields

    public PlayerController playerController;

    [Range(0f, 1f)]
    public float energy = 1f;
    public float energyRecovery = 0.1f;
    public float leapCost = 0.2f;
    public float leapSpeed = 30f;

    public HiddenStatus hiddenStatus = HiddenStatus.LIGHT;
    public HiddenStatus hiddenStatusDestiny = HiddenStatus.LIGHT;
    public bool shadowPowerValidDestiny;
    public bool canCreateShadow = true;
    public bool showParticles = true;

    /// <summary>
    /// The reach of the aim: the leap's and the powers' destinations, the aimed (and marked) enemy.
    /// </summary>
    public float markDistance = 20f;
    public float hideCorpseDistance = 2f;
    public float corpseAngle = 0.5f;

    public ParticleSystem particlesShadows;
    public PlaygroundParticlesC particlesShadowsArm;
    public PlaygroundParticlesC particlesShadowsHand;
    public LeapPreviewScript leapPreview;
    public ShadowLeapController_particles leapParticles;
    public GameObject shadowBrushPrefab;
    public GameObject shinenTriggerPrefab;
    public GameObject sakkakuPrefab;

    /// <summary>
    /// Shadow energy a technique's cast takes, besides one of its uses.
    /// </summary>
    public float techniqueCost = 0.2f;
    /// <summary>
    /// Kurosuna reaches the enemies in clear view within this angle of the camera's aim.
    /// </summary>
    public float kurosunaAngle = 30f;

    public List<EnemyController> techniqueVictims = new List<EnemyController>();
    public ShinenTrigger shinenTriggerSpawned;
    public EnemyPunishment shinenCorpseSpawned;

    public ShadowTechnique[] powerWheel = new ShadowTechnique[6];
    public ShadowTechnique selectedShadowTechnique;
    public bool selectingTechnique;

    HiddenStatus triggerStatus = HiddenStatus.NONE;
    bool kage;
    bool summoningBrush;
    float dissolveFactor;

    #endregion

    #region Unity

    void Awake()
    {
        if (playerController == null) playerController = GetComponent<PlayerController>();
        for (int i = 0; i < powerWheel.Length; i++)
        {
            if (powerWheel[i] == null) powerWheel[i] = new ShadowTechnique();
        }
    }

    void Start()
    {
        SkillTree tree = MonoSingleton<GameData>.instance.gameSkillTree;
        foreach (SkillData.ShadowPowerID id in Enum.GetValues(typeof(SkillData.ShadowPowerID)))
        {
            if (id == SkillData.ShadowPowerID.None) continue;
            SkillData skill = tree.FindShadowPower(id);
            if (skill == null) continue;
            ShadowTechnique tech = powerWheel[(int)skill.wheelPosition];
            tech.skill = skill;
            tech.uses = skill.kiMaxUses;
        }
        UI_PowerWheel wheel = MonoSingleton<GameManager>.instance.GetPowerWheelUI();
        if (playerController.isMine && wheel != null)
        {
            wheel.Init(this);
        }
    }

    void Update()
    {
        // Kage ends on the frame the energy is found spent, before any of it comes back.
        if (kage && energy <= 0f)
        {
            KageEnd();
        }
        if (!summoningBrush && energy < 1f)
        {
            energy = Mathf.Min(1f, energy + energyRecovery * Time.deltaTime);
        }
        if (playerController.isMine && playerController.assassinationSystemsController != null)
        {
            UpdateTechniqueVictims(playerController.assassinationSystemsController);
        }
        hiddenStatus = kage ? HiddenStatus.INVISIBLE : (triggerStatus != HiddenStatus.NONE ? triggerStatus : CheckHiddenStatus(transform.position));
        if (playerController != null)
        {
            playerController.SetShaderEnergy(energy, 1f - energy);
        }
    }

    #endregion

    #region Hidden status

    /// <summary>
    /// Hidden status of a point: the console's forced state first, then the lights that reach it.
    /// </summary>
    public static HiddenStatus CheckHiddenStatus(Vector3 position)
    {
        return CheckHiddenStatus(position, Vector3.up, 0, false, PlayerController.TeleportType.Ground);
    }

    public static HiddenStatus CheckHiddenStatus(Vector3 position, Vector3 normal, int layerMask, bool ignoreForced, PlayerController.TeleportType teleportType)
    {
        if (!ignoreForced && MonoSingleton<GameData>.instance != null)
        {
            switch (MonoSingleton<GameData>.instance.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE)
            {
                case -1: return HiddenStatus.SHADOWS_NATURAL;
                case 1: return HiddenStatus.LIGHT;
                case 2: return HiddenStatus.INVISIBLE;
            }
        }
        // Points on walls and ceilings are tested a little out of the surface.
        Vector3 point = position + normal.normalized * 0.1f;
        if (teleportType == PlayerController.TeleportType.Ground) point = position + Vector3.up * 0.5f;
        if (layerMask == 0) layerMask = GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION);

        foreach (Light light in FindObjectsOfType<Light>())
        {
            if (!light.enabled || !light.gameObject.activeInHierarchy || light.intensity <= 0f) continue;
            PointLightScript pls = light.GetComponent<PointLightScript>();
            if (pls != null && !pls.isOn) continue;
            if (light.type == LightType.Directional) continue;
            Vector3 toPoint = point - light.transform.position;
            if (toPoint.magnitude > light.range) continue;
            if (light.type == LightType.Spot && Vector3.Angle(light.transform.forward, toPoint) > light.spotAngle * 0.5f) continue;
            bool ignoreShadows = pls != null && pls.ignoreShadows;
            if (ignoreShadows || !Physics.Linecast(light.transform.position, point, layerMask))
            {
                return pls != null ? pls.lightHiddenStatus : HiddenStatus.LIGHT;
            }
        }
        return HiddenStatus.SHADOWS_NATURAL;
    }

    public static bool IsHidden(HiddenStatus status)
    {
        return status == HiddenStatus.SHADOWS_NATURAL || status == HiddenStatus.SHADOWS_MAGIC || status == HiddenStatus.INVISIBLE;
    }

    public static bool CheckIsInShadows(Vector3 position)
    {
        return IsHidden(CheckHiddenStatus(position));
    }

    /// <summary>
    /// A hidden-status trigger volume forces its status while the player is inside; NONE releases it.
    /// </summary>
    public void SetHiddenTrigger(HiddenStatus status)
    {
        triggerStatus = status;
    }

    /// <summary>
    /// Whether the aimed destination can't be reached by a shadow power.
    /// </summary>
    public bool CheckForbidden()
    {
        return !shadowPowerValidDestiny && hiddenStatusDestiny != HiddenStatus.LIGHT;
    }

    public void SyncVignetteWithHiddenStatus()
    {
        CameraSettings cs = Camera.main != null ? Camera.main.GetComponent<CameraSettings>() : null;
        if (cs == null) return;
        if (hiddenStatus == HiddenStatus.LIGHT) cs.SetVignetteMode(CameraSettings.VIGNETTE_MODE.LIGHT);
        else if (IsHidden(hiddenStatus)) cs.SetVignetteMode(CameraSettings.VIGNETTE_MODE.SHADOW);
        else cs.SetVignetteMode(CameraSettings.VIGNETTE_MODE.NORMAL);
    }

    #endregion

    #region Energy and Ki

    public void SetEnergy(float value)
    {
        SetEnergy(value, false);
    }

    public void SetEnergy(float value, bool updateShader)
    {
        energy = Mathf.Clamp01(value);
        if (updateShader && playerController != null)
        {
            playerController.SetShaderEnergy(energy, 1f - energy);
        }
    }

    public void SpendEnergy(float amount, bool updateShader)
    {
        SetEnergy(energy - amount, updateShader);
    }

    public void AddKi(int amount)
    {
        foreach (ShadowTechnique tech in powerWheel)
        {
            if (tech != null && tech.skill != null)
            {
                tech.uses = Mathf.Min(tech.uses + amount, tech.MaxUses());
            }
        }
    }

    public void ResetKi()
    {
        foreach (ShadowTechnique tech in powerWheel)
        {
            if (tech != null) tech.uses = tech.MaxUses();
        }
    }

    public void SelectTechnique(ShadowTechnique tech)
    {
        selectedShadowTechnique = tech;
        if (playerController == null) return;
        if (tech != null && tech.skill != null && tech.skill.texTech != null)
        {
            playerController.SetTechniqueTexture(tech.skill.texTech);
        }
        else
        {
            playerController.SetTechniqueTextureEmpty();
        }
    }

    public void SetDissolveFactor(float factor)
    {
        dissolveFactor = factor;
        if (playerController != null) playerController.SetShaderDissolve(dissolveFactor);
    }

    #endregion

    #region Leap

    public void Leap(Vector3 destiny)
    {
        Leap(destiny, false, false);
    }

    /// <summary>
    /// Moves the player through the shadows to destiny. A leap to kill costs no energy; force
    /// leaps even while another leap runs.
    /// </summary>
    public void Leap(Vector3 destiny, bool toKill, bool force = false)
    {
        if (playerController.leaping && !force) return;
        if (playerController.leaping) CompleteLeap();
        if (!toKill) SpendEnergy(leapCost, true);

        playerController.leaping = true;
        playerController.teleportLocation = destiny;
        if (playerController.characterController != null) playerController.characterController.enabled = false;
        if (leapPreview != null) leapPreview.Disable(true);
        PlayLeapParticles();

        float time = Vector3.Distance(transform.position, destiny) / leapSpeed;
        transform.DOMove(destiny, time).SetEase(Ease.Linear).OnComplete(CompleteLeap).SetId("AragamiLeap");
    }

    [PunRPC]
    public void LeapRemote(Vector3 destiny, bool toKill)
    {
        Leap(destiny, toKill, true);
    }

    public void CompleteLeap()
    {
        DOTween.Kill("AragamiLeap");
        playerController.leaping = false;
        if (playerController.characterController != null) playerController.characterController.enabled = true;
        if (leapParticles != null) leapParticles.LL_end();
        MonoSingleton<aiBlackboard>.instance.PlayerLanding(transform.position);
    }

    /// <summary>
    /// Places the player for a cinematic with the leap effect, after delay; trigger is an animator
    /// trigger set on arrival (empty for none).
    /// </summary>
    public void LeapCinematic(Vector3 position, Vector3 euler, float delay, string trigger = "")
    {
        StartCoroutine(DoLeapCinematic(position, euler, delay, trigger));
    }

    IEnumerator DoLeapCinematic(Vector3 position, Vector3 euler, float delay, string trigger)
    {
        if (delay > 0f) yield return new WaitForSeconds(delay);
        PlayLeapParticles();
        CharacterController cc = playerController.characterController;
        bool ccEnabled = cc != null && cc.enabled;
        if (cc != null) cc.enabled = false;
        transform.position = position;
        transform.rotation = Quaternion.Euler(euler);
        if (cc != null) cc.enabled = ccEnabled;
        if (leapParticles != null) leapParticles.LL_end();
        if (!string.IsNullOrEmpty(trigger)) playerController.animator.SetTrigger(trigger);
    }

    /// <summary>
    /// Only the leap's effect, towards a point given in the player's local space; the player stays.
    /// </summary>
    public void LeapFake(Vector3 localOffset)
    {
        PlayLeapParticles();
        if (leapParticles != null)
        {
            leapParticles.transform.position = transform.TransformPoint(localOffset);
            leapParticles.LL_end();
        }
    }

    void PlayLeapParticles()
    {
        if (leapParticles == null || !showParticles) return;
        leapParticles.parent = playerController.boneChest != null ? playerController.boneChest : transform;
        leapParticles.LL_Start();
    }

    #endregion

    #region Kage

    public void KageStart()
    {
        kage = true;
        playerController.SelectShaderMode(Constants.SHADER_MODE.INVISIBLE);
        MonoSingleton<GameManager>.instance.GetAudioMixer().SetKageEffect(true);
    }

    public bool IsKage()
    {
        return kage;
    }

    public void KageEnd()
    {
        kage = false;
        playerController.SelectShaderMode(Constants.SHADER_MODE.DEFAULT);
        MonoSingleton<GameManager>.instance.GetAudioMixer().SetKageEffect(false);
    }

    #endregion

    #region Techniques

    /// <summary>
    /// The enemies the selected technique would reach, as the interaction bar's prompts and the
    /// enemies' power marks read them: Kunai the aimed enemy, Kurosuna those in clear view ahead,
    /// Shinen those its spawned trigger holds.
    /// </summary>
    void UpdateTechniqueVictims(AssassinationSystemsController asc)
    {
        techniqueVictims.Clear();
        switch (selectedShadowTechnique != null ? selectedShadowTechnique.GetPowerID() : SkillData.ShadowPowerID.None)
        {
            case SkillData.ShadowPowerID.Kunai:
                if (asc.aimedEnemy != null) techniqueVictims.Add(asc.aimedEnemy);
                break;
            case SkillData.ShadowPowerID.Kurosuna:
                foreach (Transform t in asc.GetEnemiesInDistanceAndAngle(markDistance, kurosunaAngle))
                {
                    techniqueVictims.Add(t.GetComponent<EnemyController>());
                }
                break;
            case SkillData.ShadowPowerID.Shinen:
                if (shinenTriggerSpawned != null) techniqueVictims.AddRange(shinenTriggerSpawned.enemies);
                break;
        }
    }

    /// <summary>
    /// Casts the selected technique on its target: one use and techniqueCost of energy, and its
    /// animator trigger, whose sub-state ShadowPowersBehaviour handles. A spawned Shinen is thrown
    /// instead, at no cost. Nothing happens when the technique is locked or spent, with no energy
    /// or with no target.
    /// </summary>
    public void CastTechnique()
    {
        ShadowTechnique tech = selectedShadowTechnique;
        if (tech == null || tech.skill == null)
        {
            return;
        }
        if (tech.GetPowerID() == SkillData.ShadowPowerID.Shinen && shinenTriggerSpawned != null)
        {
            shinenTriggerSpawned.ThrowShinen();
            shinenTriggerSpawned = null;
            return;
        }
        if (!tech.skill.unlocked || !tech.HasUses() || energy <= 0f)
        {
            return;
        }
        Vector3 destiny = playerController.teleportLocation;
        EnemyController aimed = playerController.assassinationSystemsController.aimedEnemy;
        switch (tech.GetPowerID())
        {
            case SkillData.ShadowPowerID.Kunai:
                if (!techniqueVictims.Contains(aimed)) return;
                if (aimed is YamiController) ((YamiController)aimed).NotifyKunai();
                aimed.eds.ShadowTechniqueReceived(Constants.ShadowTechniques.KUNAI, MonoSingleton<GameData>.instance.gameSkillTree.IsUnlocked(SkillData.SkillID.KUNAI_2));
                break;
            case SkillData.ShadowPowerID.Kurosuna:
                if (techniqueVictims.Count == 0) return;
                foreach (EnemyController e in techniqueVictims)
                {
                    e.eds.ShadowTechniqueReceived(Constants.ShadowTechniques.KUROSUNA);
                }
                break;
            case SkillData.ShadowPowerID.Shinen:
                if (!shadowPowerValidDestiny) return;
                shinenTriggerSpawned = ((GameObject)Instantiate(shinenTriggerPrefab, destiny, Quaternion.identity)).GetComponent<ShinenTrigger>();
                shinenTriggerSpawned.SetOwner(this);
                break;
            case SkillData.ShadowPowerID.Sakkaku:
                // The clone makes itself seen and heard (Sakkaku.Start).
                if (!shadowPowerValidDestiny) return;
                Instantiate(sakkakuPrefab, destiny, transform.rotation);
                break;
            case SkillData.ShadowPowerID.Kage:
                if (kage) return;
                KageStart();
                break;
            case SkillData.ShadowPowerID.Karasu:
                playerController.targetCamera.GetComponent<CameraSettings>().TriggerKarasuFX(1f, Ease.OutQuad, 0f, markDistance, 0f);
                break;
            default:
                return;
        }
        tech.uses--;
        SpendEnergy(techniqueCost, true);
        playerController.animator.SetTrigger(tech.skill.animatorTriggerID);
    }

    #endregion

    #region Particles and shadow brush

    public void EmitShadowsArm(bool emit)
    {
        if (particlesShadowsArm != null) particlesShadowsArm.emit = emit && showParticles;
        if (particlesShadowsHand != null) particlesShadowsHand.emit = emit && showParticles;
    }

    public void EmitShadowsTimed(float time)
    {
        StopCoroutine("DoEmitShadowsTimed");
        StartCoroutine("DoEmitShadowsTimed", time);
    }

    IEnumerator DoEmitShadowsTimed(float time)
    {
        EmitShadowsArm(true);
        yield return new WaitForSeconds(time);
        EmitShadowsArm(false);
    }

    public void EmitShadowsCancel()
    {
        StopCoroutine("DoEmitShadowsTimed");
        EmitShadowsArm(false);
    }

    public void SummoningShadowBrush(bool summoning)
    {
        summoningBrush = summoning && canCreateShadow;
        EmitShadowsArm(summoningBrush);
    }

    /// <summary>
    /// Leaves a patch of magic shadow on the ground at pos.
    /// </summary>
    public void CreateShadowBrushInPlace(Vector3 pos)
    {
        if (shadowBrushPrefab == null) return;
        GameObject brush = Instantiate(shadowBrushPrefab, pos, Quaternion.identity) as GameObject;
        brush.transform.SetParent(MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform, true);
    }

    /// <summary>
    /// The other player's shadows are hidden while a cinematic plays and shown again after.
    /// </summary>
    public void PreCineOtherAragamis()
    {
        EmitShadowsArm(false);
        if (particlesShadows != null) particlesShadows.gameObject.SetActive(false);
    }

    public void PostCineOtherAragamis()
    {
        if (particlesShadows != null) particlesShadows.gameObject.SetActive(true);
    }

    #endregion
}
