/*
 * Runs a skill tutorial area around SHADOW_CREATION. Unlocked at Awake, or unlocked while the
 * player stays inside, EndTutorial turns off the blocking collider and turns on the canvas and
 * spirit path triggers. Before that, staying inside turns on the scroll tutorial and skill menu
 * canvas when at least one scroll is owned, and otherwise the first subtitle trigger.
 */
using UnityEngine;

public class TriggerTutorialScroll : SafeTrigger
{
	public TriggerTutorialScreen targetTutorialScroll;

	public GameObject canvasOpenSkillMenu;

	public TriggerSubtitles triggerSubtitles;

	public TriggerSubtitles triggerSubtitles2;

	public GameObject colliderForbidden;

	public TriggerEnableCanvasGroup triggerCanvasShadowCreation;

	public TriggerSpiritPath triggerSpiritPath;

	private bool originallyUnlocked;

	public override void Awake()
	{
		base.Awake();
		if (MonoSingleton<GameData>.instance.gameSkillTree.IsUnlocked(SkillData.SkillID.SHADOW_CREATION))
		{
			this.originallyUnlocked = true;
			this.EndTutorial();
		}
	}

	private void EndTutorial()
	{
		this.hasTriggered = true;
		this.colliderForbidden.SetActive(false);
		this.triggerCanvasShadowCreation.enabled = true;
		this.triggerSpiritPath.enabled = true;
	}

	protected override void DoTriggerStay(Collider c)
	{
		base.DoTriggerStay(c);
		// EndTutorial sets hasTriggered, so all the checks below stop after the unlock.
		if (this.hasTriggered)
		{
			return;
		}
		if (this.originallyUnlocked)
		{
			return;
		}
		if (MonoSingleton<GameData>.instance.gameSkillTree.IsUnlocked(SkillData.SkillID.SHADOW_CREATION))
		{
			this.EndTutorial();
			// The second subtitle trigger is turned on only for an unlock during play, not for one
			// already present at Awake.
			this.triggerSubtitles2.enabled = true;
			return;
		}
		if (MonoSingleton<GameData>.instance.gameSkillTree.scrollsObtained > 0)
		{
			this.targetTutorialScroll.enabled = true;
			this.canvasOpenSkillMenu.SetActive(true);
			return;
		}
		this.triggerSubtitles.enabled = true;
	}
}
