/*
 * Plays bow attack effects. The public call methods forward to private emitters. The trail emitter
 * spawns two copies of the trail prefab parented under this object; each copy fades and destroys
 * itself after the given duration. The particle emitter replays two preset particle systems.
 */
using UnityEngine;


public class BowFxController : MonoBehaviour {
    public GameObject TrailFX;
    public GameObject BowParticles_1;
    public GameObject BowParticles_2;

    public void callTrail(float duration)
    {
        EmitTrail(duration);
    }
    public void callParticles(float duration)
    {
        EmitParticles(duration);
    }

    void EmitTrail(float duration)
    {
        // The two trails sit at +0.78 and -0.78 on local Z, so they mark both ends of the bow.
        // Setting localPosition after SetParent places each trail relative to the bow, whatever
        // the prefab's spawn position was.
        GameObject trail_1     = (GameObject)Instantiate(TrailFX);
        trail_1.transform.SetParent(this.gameObject.transform);
        trail_1.transform.localPosition = new Vector3(0.0f, 0.0f, 0.78f);
        trail_1.GetComponent<Xft.XWeaponTrail>().Fadetime = 0.5f;
        // Both the fade delay and the DestroyAfterTime lifetime are set to duration, so a call
        // with 1.2 holds the trail for 1.2 s before it starts its 0.5 s fade.
        trail_1.GetComponent<Xft.XWeaponTrail>().fadeDelay = duration;
        trail_1.GetComponent<DestroyAfterTime>().lifetime = duration;

        GameObject trail_2     = (GameObject)Instantiate(TrailFX);
        trail_2.transform.SetParent(this.gameObject.transform);
        trail_2.transform.localPosition = new Vector3(0.0f, 0.0f, -0.78f);
        trail_2.GetComponent<Xft.XWeaponTrail>().Fadetime = 0.5f; ;
        trail_2.GetComponent<Xft.XWeaponTrail>().fadeDelay = duration;
        trail_2.GetComponent<DestroyAfterTime>().lifetime = duration;

        
    }

    void EmitParticles(float duration)
    {
        Debug.Log("BOW ATTACK");
        // GetComponentInChildren also checks the object itself and plays only the first
        // ParticleSystem it finds.
        BowParticles_1.GetComponentInChildren<ParticleSystem>().Play();
        BowParticles_2.GetComponentInChildren<ParticleSystem>().Play();
    }

}
