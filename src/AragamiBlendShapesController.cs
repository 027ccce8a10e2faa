/*
 * Blinks the body mesh at random intervals: Blink tweens blend shape 2 from 0 to 100 and back, 0.2
 * s each way, then re-invokes itself 3–10 s later.
 */
using UnityEngine;
using DG.Tweening;

public class AragamiBlendShapesController : MonoBehaviour {

    public SkinnedMeshRenderer body;

    // Use this for initialization
    void Start () {
		
        Invoke("Blink", Random.Range(3.0f,5.0f));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Blink()
    {
        
        DOTween.To(AnimateBlend02, 0f, 100f, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
        Invoke("Blink", Random.Range(3.0f, 10.0f));
    }

    protected void AnimateBlend02(float x)
    {
        body.SetBlendShapeWeight(2, x);

    }
}
