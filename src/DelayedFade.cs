/*
 * Fades a CanvasGroupTools group in on Init, and back out once SetIsDone(true) has been called and
 * timer.Count returns true after at least minTimeToFade.
 */
using UnityEngine;

public class DelayedFade : MonoBehaviour {

	GARRINOTimer fadeTimer;

	bool isDone = false;

	public float minTimeToFade = 3f;

	public void Init(){
        // start the timer and then fade
        if(fadeTimer == null)
        {
            fadeTimer = new GARRINOTimer(true);
        }
        
        fadeTimer.Reset();
        
        fadeTimer.SetTarget(minTimeToFade);
        
		GetComponent<CanvasGroupTools>().SetDesiredAlpha(1f);
	}

    public void Update(){
        if(isDone && fadeTimer.Count() )
        {
            Fade();
        }
    }
	
    public void SetIsDone( bool isTrue ){
        this.isDone = isTrue;
    }

	public void Fade()
	{
        // Clearing isDone keeps Fade from being requested again every frame.
        isDone = false;
		GetComponent<CanvasGroupTools>().SetDesiredAlpha(0f);
	}

}
