/*
 * Specializes BlendShapesScript with empty Start and LateUpdate, so no weight array is allocated
 * for it; its other overrides defer to the base or write the same blend-shape index.
 */
using UnityEngine;

public class ArcherBlendShapesScript : BlendShapesScript {

	protected override void Start()
	{
	}
	
	protected override void LateUpdate()
	{
	}

	public override void ClearAllBlendShapes ()
	{
		base.ClearAllBlendShapes ();
	}

	protected override void AnimateBS_00(float x)
	{
		headRenderer.SetBlendShapeWeight(0,x);
	}

	protected override void AnimateBS_04(float x)
	{
		headRenderer.SetBlendShapeWeight(4,x);
	}

	public override void EmotionDead ()
	{
		base.EmotionDead ();
	}

	public override void EmotionSmile ()
	{
		base.EmotionSmile ();
	}
}
