/*
 * Runs a decoy clone that fades in when spawned, makes noise and adds itself as a vision target on
 * the AI blackboard, then waits to be set off. Activate runs once, guarded by the activated flag:
 * when an Enemy-tagged collider enters the trigger, when another script calls it, or after 60
 * seconds. Activating reverses the dissolve and schedules the object's destruction, and OnDestroy
 * removes the vision target. With the SAKKAKU_2 skill unlocked, an enemy trigger also spawns
 * particles and applies a shadow technique to that enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Sakkaku : MonoBehaviour {

	[Header("Logic")]
	public Transform visionEventPos;
	bool activated = false;
	public GameObject particlesKurosunaEyesPrefab;
	public GameObject particlesKurosunaExplosionPrefab;
	private float timeAlive = 0;

	[Header("Visuals")]
	List<Material> currentMaterials = new List<Material>();
	public GameObject destroyParticlesPrefab;

	private void Awake()
    {
		PopulateMaterials();
	}

	void Start()
	{
		activated = false;
		// Hides the clone at once, before the tween's first update.
		SetDissolveFactor(1);
		// Going from 1 down to 0.5 takes the appear branch of Dissolve, so nothing is destroyed
		// here.
		Dissolve(1f, 0.5f, 1, Ease.InOutBack);

		MonoSingleton<aiBlackboard>.instance.Noise(visionEventPos.position, 13f);
		MonoSingleton<aiBlackboard>.instance.interestingVisionTargets.Add(visionEventPos);
		MonoSingleton<aiBlackboard>.instance.SakkakuUsed();
	}

	void Update() 
	{
		// After activation the timer stops, since Dissolve has already scheduled destruction.
		if(activated)
			return;

		timeAlive += Time.deltaTime;

		// Auto-activate after 60 seconds
		if (timeAlive >= 60f)
			Activate();
	}

	private void OnDestroy()
	{
		MonoSingleton<aiBlackboard>.instance.interestingVisionTargets.Remove(visionEventPos);
	}

    void PopulateMaterials()
    {
        if (currentMaterials == null)
		{
			currentMaterials = new List<Material>();
		}

		currentMaterials.Clear();

		SkinnedMeshRenderer[] allSMR = GetComponentsInChildren<SkinnedMeshRenderer>();

		foreach (SkinnedMeshRenderer smr in allSMR)
		{
			foreach (Material mat in smr.materials)
			{
				// Contains skips a material already listed.
				if (!currentMaterials.Contains(mat))
				{
					currentMaterials.Add(mat);
				}
			}
		}
	}

	public void OnTriggerEnter(Collider c)
	{
		if (activated)
			return;

		if (!c.CompareTag("Enemy"))
			return;

		// Runs before the skill check, so the base dissolve happens with or without SAKKAKU_2.
		Activate();

		// Kurosuna (Sakkaku 2)
		if(MonoSingleton<GameData>.instance.gameSkillTree.IsUnlocked(SkillData.SkillID.SAKKAKU_2))
		{
			Vector3 direction = ((c.transform.position - transform.position).normalized);
			// Zeroing y after normalizing keeps the direction flat, but it can end up shorter than
			// one unit.
			direction.y = 0;

			GameObject kurosunaparticles = Instantiate(particlesKurosunaExplosionPrefab, transform.position + direction, Quaternion.identity) as GameObject;
			kurosunaparticles.transform.forward = direction;

            EnemyController enemyController = c.GetComponent<EnemyController>();
            enemyController.eds.ShadowTechniqueReceived(Constants.ShadowTechniques.KUROSUNA_SAKKAKU, false);

			GameObject eyesParticles = Instantiate(particlesKurosunaEyesPrefab, enemyController.boneEyes.position + enemyController.boneEyes.forward * 0.1f, Quaternion.identity) as GameObject;
			// Parenting to the head bone makes the effect follow the enemy.
			eyesParticles.transform.SetParent(enemyController.boneHead);
		}
	}

	public void Activate()
	{
		if (activated)
			return;

		activated = true;

		// From 0.5 up to 1 takes the disappear branch: sound, particles and Destroy after one
		// second.
		Dissolve(0.5f, 1f, 1f, Ease.InOutBack);

		MonoSingleton<aiBlackboard>.instance.Noise(visionEventPos.position, 6.5f);
	}

	public void SetDissolveFactor(float factor)
	{
		for (int i = 0; i < currentMaterials.Count; i++)
		{
			currentMaterials[i].SetFloat("_SliceAmount", factor);
		}
	}

	public void Dissolve(float from, float to, float duration, Ease easeType, float delay = 0f)
	{
		if (to > from)
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Aragami/ShadowPowers/Sakkaku/CloneDisappear", gameObject);
			Instantiate(destroyParticlesPrefab, transform.position + new Vector3(0, 1.0f, 0), Quaternion.identity);

			Destroy(gameObject, duration);
		}
		else
		{
			MonoSingleton<AudioManager>.instance.PostEvent("Aragami/ShadowPowers/Sakkaku/CloneAppear", gameObject);
		}

		string tweenId = "Dissolve" + GetInstanceID();
		// The id is per instance; killing it first stops a running fade-in from fighting the new
		// tween.
		DOTween.Kill(tweenId);
		DOTween.To(x => SetDissolveFactor(x), from, to, duration).SetEase(easeType).SetDelay(delay).SetId(tweenId);
	}
}
