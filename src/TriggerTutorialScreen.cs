/*
 * On the first stay inside the trigger, sets hasTriggered and after delay seconds opens tutorial
 * tutorialID and plays its open sound.
 */
using UnityEngine;

public class TriggerTutorialScreen : SafeTrigger
{
	public int tutorialID;

	public float delay;

	protected override void DoTriggerStay(Collider c)
	{
		if (this.hasTriggered)
		{
			return;
		}
		this.hasTriggered = true;
		// Invoke finds the method by name, so renaming Trigger breaks it.
		base.Invoke("Trigger", this.delay);
	}

	public void Trigger()
	{
		MonoSingleton<GameManager>.instance.LaunchTutorial(this.tutorialID, null);
		MonoSingleton<AudioManager>.instance.PostEvent("Menu/Tutorial/Open", null);
	}
}
