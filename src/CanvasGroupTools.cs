/*
 * Moves a CanvasGroup's alpha toward a target at a fixed rate per second after an optional start
 * delay, and keeps raycast blocking and interactivity in step with visibility. Update does the
 * stepping and SetDesiredAlpha changes the target. In blink mode the target flips between two
 * bounds whenever alpha reaches one of them, which gives a looping fade.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupTools : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    [Range(0f, 1f)]
    public float startAlpha = 1f;
    [Range(0f, 1f)]
    public float desiredAlpha = 1f;
    [Range(0f, 10f)]
    public float fadeVelocity = 1f;

    public float startDelay;

    public bool interactableOriginally = true;

    public bool unscaledDeltaTime = true;

    public bool blinkAlpha;
    public float maxBlinkAlpha = 1f;
    public float minBlinkAlpha;
    /// <summary>
    /// Per-frame time step, unscaled by default so fades keep running while Time.timeScale is zero.
    /// </summary>
    float t;

    public float CurrentAlpha
    {
        get{ return canvasGroup.alpha; }
        set{ canvasGroup.alpha = value; }
    }

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = startAlpha;
        UpdateInteraction();
    }

    void Start()
    {
    }
    void Update()
    {
        t = Time.deltaTime;

        if( unscaledDeltaTime ){
            t = Time.unscaledDeltaTime;
        }

        // While startDelay stays positive, nothing else in Update runs, including the blink target
        // switching.
        if( startDelay > 0f ){
            startDelay -= t;
            return;
        }

        if( desiredAlpha < canvasGroup.alpha ){
            
            // Snaps to the target when the next step would overshoot it; e.g. alpha 0.5, target
            // 0.45 and step 0.1 lands on 0.45 rather than 0.4.
            if( canvasGroup.alpha - t * fadeVelocity < desiredAlpha ){
                canvasGroup.alpha = desiredAlpha;
            }else{
                canvasGroup.alpha -= t * fadeVelocity;
                canvasGroup.alpha = Mathf.Clamp( canvasGroup.alpha, 0f, 1f );
            }

            UpdateInteraction();
        
        }else if( desiredAlpha > canvasGroup.alpha ){
            
            if( canvasGroup.alpha + t * fadeVelocity > desiredAlpha ){
                canvasGroup.alpha = desiredAlpha;
            }else{
                canvasGroup.alpha += t * fadeVelocity;
                canvasGroup.alpha = Mathf.Clamp( canvasGroup.alpha, 0f, 1f );
            }

            UpdateInteraction();           
        }

        if( blinkAlpha ){
            // The target flips only on reaching a bound, so with bounds 0.2 and 1 alpha runs from
            // 1 to 0.2 and back indefinitely.
            if( canvasGroup.alpha >= maxBlinkAlpha ){
                desiredAlpha = minBlinkAlpha;
            }else if( canvasGroup.alpha <= minBlinkAlpha ){
                desiredAlpha = maxBlinkAlpha;
            }
        }
    }

    public void SetDesiredAlpha( float new_alpha ){
        desiredAlpha = new_alpha;
    }
    public void SetDesiredAlpha( float new_alpha, bool force, bool forceDisable = false ,float newVelocity = 1f )
    {

        // Calls on an inactive object are ignored entirely, including force and the velocity
        // change.
        if( !gameObject.activeInHierarchy ){
            return;
        }

        fadeVelocity = newVelocity;

        desiredAlpha = new_alpha;
        
        if( force ){
            canvasGroup.alpha = new_alpha;
        }

        UpdateInteraction( forceDisable );

    }

    void UpdateInteraction( bool forceDisable = false )
    {
        
        if( forceDisable ){
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            return;
        }

        // When interactableOriginally is false, the flags are left as they are unless forceDisable
        // is given.
        if( !interactableOriginally ){
            return;
        }

        if( canvasGroup.alpha > 0f ){
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
        }else{
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
        }

    }


}
