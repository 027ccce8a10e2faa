/*
 * Keeps an object turned toward the main camera each frame; the visibility callbacks switch the
 * component off while no camera renders it, so Update stops until it is seen again.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

    public bool flipFront;

    GameObject cam;

    public float distanceFromCamera = -1f;

    public Vector3 distanceDirection = Vector3.forward;

    public bool freezeMoon = false;

    void Start(){
        cam = MonoSingleton<GameManager>.instance.GetMainCamera();
    }

    void Update() {

        if(!enabled)
        {
            return;
        }
        
        if( freezeMoon )
        {
	        return;
        }

        if(cam == null)
        {
	        return;
        }

        transform.LookAt(cam.transform.position);

        if(flipFront){
            transform.forward *= -1f;
        }

        // A negative distance, such as the default -1, leaves position alone; otherwise, for
        // example, distance 10 along world forward puts the object at camera position minus
        // (0,0,10).
        if(distanceFromCamera >= 0f){
            
            transform.position = (cam.transform.position) + (-1f * distanceDirection * distanceFromCamera);
        }
    }

    void OnBecameVisible(){
        enabled = true;
    }
    void OnBecameInvisible(){
        enabled = false;
    }

}
