/*
 * Changes facial animation for this character. Each emotion sets the Animator integer BlendShape
 * and fires the PlayBlendShape trigger instead of driving weights directly. Eye movement, blinks
 * and the base LateUpdate are replaced by empty overrides. Opening and closing the eyes tweens
 * head blend shapes 23 and 24.
 */
using UnityEngine;
using DG.Tweening;

public class YamikoBlendShapesScript : BlendShapesScript
{
    protected override void Start()
    {
        base.Start();
    }
    /// <summary>
    /// Empty overrides replace the base per-frame work, eye movement and blinking.
    /// </summary>
    protected override void LateUpdate()
    {
        //Do nothing	
    }

    public override void MoveEyes()
    {
        //Do nothing
    }

	public override void Blink()
	{
		//Let's skip blinks becaus they are awful with this character in particular
	}
	public override void ClearAllBlendShapes()
    {
		// Some values are shared: 0 also serves EmotionSerious, 3 serves Scared and Worried, and 2
		// serves Angry and Furious.
		animator.SetInteger("BlendShape", 0);
		animator.SetTrigger("PlayBlendShape");
    }

	public override void EmotionScared()
	{
		animator.SetInteger("BlendShape", 3);
		animator.SetTrigger("PlayBlendShape");
	}

	public override void EmotionWorried()
	{
		animator.SetInteger("BlendShape", 3);
		animator.SetTrigger("PlayBlendShape");
	}
	public override void EmotionSmile()
	{
		animator.SetInteger("BlendShape", 1);
		animator.SetTrigger("PlayBlendShape");
	}
	public override void EmotionSurprise()
	{
		animator.SetInteger("BlendShape", 6);
		animator.SetTrigger("PlayBlendShape");
	}


	public override void EmotionSerious()
	{
		animator.SetInteger("BlendShape", 0);
		animator.SetTrigger("PlayBlendShape");
	}

	public override void EmotionSuspecting()
	{
		animator.SetInteger("BlendShape", 5);
		animator.SetTrigger("PlayBlendShape");
	}
	public override void EmotionThinking()
	{
		animator.SetInteger("BlendShape", 4);
		animator.SetTrigger("PlayBlendShape");
	}
	public override void EmotionAngry()
	{
		animator.SetInteger("BlendShape", 2);
		animator.SetTrigger("PlayBlendShape");
	}
	public override void EmotionFurious()
	{
		animator.SetInteger("BlendShape", 2);
		animator.SetTrigger("PlayBlendShape");
	}

	public override void CloseEyes(float x)
	{
        // The argument x is ignored; both weights tween from their current value to 100 over one
        // second.
        DOTween.To(AnimateBS_23, headRenderer.GetBlendShapeWeight(23), 100.0f, 1.0f);
        DOTween.To(AnimateBS_24, headRenderer.GetBlendShapeWeight(24), 100.0f, 1.0f);
    }

	public override void OpenEyes(float x)
	{
		DOTween.To(AnimateBS_23, headRenderer.GetBlendShapeWeight(23), 0.0f, 1.0f);
		DOTween.To(AnimateBS_24, headRenderer.GetBlendShapeWeight(24), 0.0f, 1.0f);
	}
    protected override void AnimateBlink(float x)
    {
        // Both shapes receive the same weight.
        AnimateBS_23(x);
        AnimateBS_24(x);
    }
}
