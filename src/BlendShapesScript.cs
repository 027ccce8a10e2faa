/*
 * Drives facial blend shapes on one skinned head renderer. Awake caches the renderer's shared mesh
 * and the Animator, Start sizes a weight array from that mesh, and SetEmotion maps an EMOTION
 * value to one of the virtual Emotion hooks that subclasses fill in. Clearing goes through
 * ClearAll, which zeroes every shape, and then back through SetEmotion so currentEmotion ends as
 * Normal. Animator-driven shapes start through PlayBlendShape, while each AnimateBS method writes
 * one weight by index.
 */
using UnityEngine;

public class BlendShapesScript : MonoBehaviour {

	/// <summary>
	/// Values run 0 to 10 in declaration order; SetEmotion treats 11, the member count, as the
	/// first out-of-range value.
	/// </summary>
	public enum EMOTION
	{
		Normal = 0,
		Scared,
		Worried,
		Surprised,
		Smiling,
		Serious,
		Suspecting,
		Thinking,
		Angry,
		Furious,
		Dead
	}	

	protected Animator animator;
	public SkinnedMeshRenderer headRenderer;
	protected Mesh blendShapeMesh;
	protected float[] blendShapesWeight;
	public bool testing;
	public EMOTION currentEmotion = EMOTION.Normal;
	public float x = 15.0f;
	public float y = 50.0f;
	public float width = 200.0f;
	public float height = 50.0f;
	public int rows = 19;

	/// <summary>
	/// If no head renderer is set, logs an error and removes this component, leaving blendShapeMesh
	/// null so CheckMesh reports false.
	/// </summary>
	void Awake()
	{	
		if (headRenderer == null) {
			Debug.LogError("Head renderer not assigned in BlendShapesScript");
			Destroy(this);
			return;
		}
		blendShapeMesh = headRenderer.sharedMesh;
		animator = GetComponent<Animator>();
	}

	// Use this for initialization
	protected virtual void Start () { 
		if (CheckMesh()) {
			// One slot per blend shape on the cached mesh; for a mesh with 34 shapes the array
			// covers indices 0 to 33.
			blendShapesWeight = new float[blendShapeMesh.blendShapeCount];
		}
	}

	public bool CheckMesh()
	{
		if (headRenderer == null || blendShapeMesh == null) {
			return false;
		}
		return true;
	}
	
	protected virtual void LateUpdate () {
		
	}

	/// <summary>
	/// Sets the Animator's integer parameter before firing the trigger, so the index is already in
	/// place when the trigger is read; the controller must define BlendShape and PlayBlendShape.
	/// </summary>
	public void PlayBlendShape(int index)
	{
		animator.SetInteger("BlendShape", index);
		animator.SetTrigger("PlayBlendShape");

		if (GARRINO.IsDebug()) {
			Debug.Log ("Activating blend shape: " + index);
		}
		
	}

	public void SetEmotion(EMOTION e)
	{
		if (!CheckMesh()) {
			return;
		}

		// Casting an out-of-range int such as 15 to EMOTION falls back to Normal here; negative
		// values pass this check and, matching no case below, only update currentEmotion.
		if ((int)e >= System.Enum.GetValues(typeof(EMOTION)).Length) {
			e = EMOTION.Normal;
		}

		// Re-requesting the current emotion does nothing, so an emotion hook is not re-run while
		// it is active.
		if (currentEmotion == e) {
			return;
		}

		// Stored before dispatch so the mutual call with ClearAllBlendShapes ends: from Angry,
		// ClearAllBlendShapes zeroes weights and calls SetEmotion(Normal), which stores Normal and
		// calls ClearAllBlendShapes again, whose own SetEmotion(Normal) now returns at the
		// equality check.
		currentEmotion = e;		

		switch (currentEmotion) {
		case EMOTION.Normal:
			ClearAllBlendShapes();
			break;
		case EMOTION.Angry:
			EmotionAngry();
			break;
		case EMOTION.Furious:
			EmotionFurious();
			break;
		case EMOTION.Scared:
			EmotionScared();
			break;
		case EMOTION.Serious:
			EmotionSerious();
			break;
		case EMOTION.Smiling:
			EmotionSmile();
			break;
		case EMOTION.Surprised:
			EmotionSurprise();
			break;
		case EMOTION.Suspecting:
			EmotionSuspecting();
			break;
		case EMOTION.Thinking:
			EmotionThinking();
			break;
		case EMOTION.Worried:
			EmotionWorried();
			break;
		case EMOTION.Dead:
			EmotionDead();
			break;
		}
	}

	public virtual void MoveEyes()
	{

	}

	public virtual void Blink()
	{
		
	}

	/// <summary>
	/// Zeroes all weights first, then routes through SetEmotion so currentEmotion reads Normal
	/// afterwards.
	/// </summary>
	public virtual void ClearAllBlendShapes()
	{
		ClearAll ();
		SetEmotion (EMOTION.Normal);
	}

	/// <summary>
	/// Each empty Emotion hook is a target SetEmotion dispatches to; the base versions change no
	/// weights.
	/// </summary>
	public virtual void EmotionDead()
	{

	}

	public virtual void EmotionScared()
	{

	}

	public virtual void EmotionWorried()
	{

	}

	public virtual void EmotionSmile()
	{

	}

	public virtual void EmotionSurprise()
	{

	}

	public virtual void EmotionSerious()
	{

	}

	public virtual void EmotionSuspecting()
	{

	}

	public virtual void EmotionThinking()
	{

	}

	public virtual void EmotionAngry()
	{

	}

	public virtual void EmotionFurious()
	{

	}

	public virtual void CloseEyes(float x)
	{

	}

	public virtual void OpenEyes(float x)
	{

	}

	/// <summary>
	/// Takes the count from the mesh cached in Awake, so it relies on Awake having found a head
	/// renderer.
	/// </summary>
	public void ClearAll()
	{
		for (int i = 0; i < blendShapeMesh.blendShapeCount; ++i) {
			headRenderer.SetBlendShapeWeight(i, 0);
		}
	}

	/// <summary>
	/// Writes the same weight to shapes 0 and 1 together.
	/// </summary>
	protected virtual void AnimateBlink(float x)
	{
		headRenderer.SetBlendShapeWeight(0,x);
		headRenderer.SetBlendShapeWeight(1,x);
	}

	/// <summary>
	/// Each AnimateBS method writes x to the blend shape whose index matches its two-digit suffix,
	/// from 0 up to 33.
	/// </summary>
	protected virtual void AnimateBS_00(float x)
	{
		headRenderer.SetBlendShapeWeight(0,x);
	}
	protected virtual void AnimateBS_01(float x)
	{
		headRenderer.SetBlendShapeWeight(1,x);
	}
	protected virtual void AnimateBS_02(float x)
	{
		headRenderer.SetBlendShapeWeight(2,x);
	}
	protected virtual void AnimateBS_03(float x)
	{
		headRenderer.SetBlendShapeWeight(3,x);
	}
	protected virtual void AnimateBS_04(float x)
	{
		headRenderer.SetBlendShapeWeight(4,x);
	}
	protected virtual void AnimateBS_05(float x)
	{
		headRenderer.SetBlendShapeWeight(5,x);
	}
	protected virtual void AnimateBS_06(float x)
	{
		headRenderer.SetBlendShapeWeight(6,x);
	}
	protected virtual void AnimateBS_07(float x)
	{
		headRenderer.SetBlendShapeWeight(7,x);
	}
	protected virtual void AnimateBS_08(float x)
	{
		headRenderer.SetBlendShapeWeight(8,x);
	}
	protected virtual void AnimateBS_09(float x)
	{
		headRenderer.SetBlendShapeWeight(9,x);
	}

	protected virtual void AnimateBS_10(float x)
	{
		headRenderer.SetBlendShapeWeight(10,x);
	}
	protected virtual void AnimateBS_11(float x)
	{
		headRenderer.SetBlendShapeWeight(11,x);
	}
	protected virtual void AnimateBS_12(float x)
	{
		headRenderer.SetBlendShapeWeight(12,x);
	}
	protected virtual void AnimateBS_13(float x)
	{
		headRenderer.SetBlendShapeWeight(13,x);
	}
	protected virtual void AnimateBS_14(float x)
	{
		headRenderer.SetBlendShapeWeight(14,x);
	}
	protected virtual void AnimateBS_15(float x)
	{
		headRenderer.SetBlendShapeWeight(15,x);
	}
	protected virtual void AnimateBS_16(float x)
	{
		headRenderer.SetBlendShapeWeight(16,x);
	}
	protected virtual void AnimateBS_17(float x)
	{
		headRenderer.SetBlendShapeWeight(17,x);
	}
	protected virtual void AnimateBS_18(float x)
	{
		headRenderer.SetBlendShapeWeight(18,x);
	}
	protected virtual void AnimateBS_19(float x)
	{
		headRenderer.SetBlendShapeWeight(19,x);
	}

	protected virtual void AnimateBS_20(float x)
	{
		headRenderer.SetBlendShapeWeight(20,x);
	}
	protected virtual void AnimateBS_21(float x)
	{
		headRenderer.SetBlendShapeWeight(21,x);
	}
	protected virtual void AnimateBS_22(float x)
	{
		headRenderer.SetBlendShapeWeight(22,x);
	}
	protected virtual void AnimateBS_23(float x)
	{
		headRenderer.SetBlendShapeWeight(23,x);
	}
	protected virtual void AnimateBS_24(float x)
	{
		headRenderer.SetBlendShapeWeight(24,x);
	}
	protected virtual void AnimateBS_25(float x)
	{
		headRenderer.SetBlendShapeWeight(25,x);
	}
	protected virtual void AnimateBS_26(float x)
	{
		headRenderer.SetBlendShapeWeight(26,x);
	}
	protected virtual void AnimateBS_27(float x)
	{
		headRenderer.SetBlendShapeWeight(27,x);
	}
	protected virtual void AnimateBS_28(float x)
	{
		headRenderer.SetBlendShapeWeight(28,x);
	}
	protected virtual void AnimateBS_29(float x)
	{
		headRenderer.SetBlendShapeWeight(29,x);
	}

	protected virtual void AnimateBS_30(float x)
	{
		headRenderer.SetBlendShapeWeight(30,x);
	}
	protected virtual void AnimateBS_31(float x)
	{
		headRenderer.SetBlendShapeWeight(31,x);
	}
	protected virtual void AnimateBS_32(float x)
	{
		headRenderer.SetBlendShapeWeight(32,x);
	}
	protected virtual void AnimateBS_33(float x)
	{
		headRenderer.SetBlendShapeWeight(33,x);
	}	
}
