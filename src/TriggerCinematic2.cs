/*
 * Starts an animator-driven cinematic the first time a Player-tagged collider enters. The camera
 * goes static, the game is flagged as in a cinematic, and copies of the given cinematic
 * controllers replace those on the camera, the player and Yamiko before ExecuteCinematic is sent
 * to aragamiSupport.
 */
using UnityEngine;

public class TriggerCinematic2 : MonoBehaviour {

    public bool triggered;
    public GameObject aragamiSupport;
    public RuntimeAnimatorController cameraAnimator;
    public RuntimeAnimatorController aragamiAnimator;
    public RuntimeAnimatorController aragamiGameAnimator;
    public RuntimeAnimatorController yamikoAnimator;
    public RuntimeAnimatorController yamikoGameAnimator;
    public void OnTriggerEnter(Collider col)
    {
        if(triggered) return;
        if(col.CompareTag( "Player"))
        {
            triggered = true;
            Camera.main.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.STATIC, false);

            MonoSingleton<GameManager>.instance.gameCinematic = true;

            if(cameraAnimator!= null)
            {
                Animator a = Camera.main.GetOrAddComponent<Animator>();
                a.runtimeAnimatorController = Instantiate(cameraAnimator);
                a.enabled = true;
             }
            if(aragamiAnimator != null)
            {
                GameObject p = MonoSingleton<GameManager>.instance.GetPlayer();
                Animator a= p.GetComponent<Animator>();
                // The player's current controller is saved here, replacing any value set in the
                // inspector, before the copy is swapped in.
                aragamiGameAnimator = a.runtimeAnimatorController;
                
                a.runtimeAnimatorController = Instantiate(aragamiAnimator);
                a.enabled = true;
             }

            if (yamikoAnimator != null)
            {
                GameObject p = MonoSingleton<GameManager>.instance.GetYamiko();
                Animator a = p.GetComponentInChildren<Animator>();
                yamikoGameAnimator = a.runtimeAnimatorController;

                a.runtimeAnimatorController = Instantiate(yamikoAnimator);
                // Unlike the camera and player animators, Yamiko's animator is left disabled after
                // the swap.
                a.enabled = false;
            }
            aragamiSupport.SendMessage("ExecuteCinematic");
        }
    }
}
