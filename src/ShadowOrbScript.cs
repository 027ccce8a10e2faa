/*
 * Grows and then shrinks a shadow orb by changing its Light range. direction controls the phase:
 * above 0 it expands, below 0 it shrinks, and 0 leaves it still. Growing spends shadowSystem
 * energy each frame until maxRadius, then switches to shrinking. Reaching range 0 removes the orb
 * from GameManager's shadowOrbsCreatedList, which Start adds it to, and destroys it. DestroyShadow
 * starts the shrink early.
 */
using UnityEngine;

public class ShadowOrbScript : MonoBehaviour {

    public float timeAlive;
    float maxRadius=1.25f;
    float shrinkRatio=1;
    Light mylight;
    public int direction;
    bool force_fast_shrink = false;
    public ShadowSystemsController shadowSystem;

	void Start () {
        mylight = GetComponent<Light>();

        if (!MonoSingleton<GameManager>.instance.shadowOrbsCreatedList.Contains(this.gameObject))
            MonoSingleton<GameManager>.instance.shadowOrbsCreatedList.Add(this.gameObject);
	}

	void Update () {
            // Shrink runs before Expand, so the frame that grows the orb to maxRadius and flips
            // direction starts shrinking only on the next frame.
            Shrink();
            Expand();
    }

    public void DestroyShadow(bool fastDestroy=false)
    {
        direction = -1; //start destroying
        if (fastDestroy)
            force_fast_shrink = true;
    }

    public bool Expand()
    {
        if (direction > 0) { //if orb is growing

            // At 5 units per second, a range of 0 reaches the default maxRadius of 1.25 in 0.25
            // seconds.
            mylight.range += Time.deltaTime * 5;

            // The energy cost is 0.0175 per frame and is not scaled by deltaTime, so a faster
            // frame rate spends more energy over the same grow time.
            if (shadowSystem != null)
                shadowSystem.SpendEnergy(1 * 0.0175f, true);

            if (mylight.range >= maxRadius)
            {
                mylight.range = maxRadius;//keep the maximum radius, for don't being light orb
                direction = -1;
                return false;
            }
            else
                return true;
        }
        else
            return false;
    }

    public bool Shrink()
    {
        if (direction < 0)
        { //if orb is shrinking
            // timeAlive counts only the time spent shrinking.
            timeAlive+=Time.deltaTime;
            if (mylight.range <= 0)
            {
                if (MonoSingleton<GameManager>.instance.shadowOrbsCreatedList.Contains(this.gameObject))
                    MonoSingleton<GameManager>.instance.shadowOrbsCreatedList.Remove(this.gameObject);
                Destroy(gameObject);
                return true;
            }
            else
            {
                // With shrinkRatio 1, a range of 1.25 falls at 0.2 per second to 0.5 in 3.75
                // seconds, then at 0.8 per second to 0 in about 0.63 seconds. Fast shrink uses 0.8
                // from the start.
                if (mylight.range < 0.5f || force_fast_shrink)
                    mylight.range -= Time.deltaTime * 0.8f; //tune if needed
                else
                    mylight.range -= Time.deltaTime * 0.2f * shrinkRatio;  //tune if needed
            }
            return true;        //is shrinking...
        }
        else                //not in busisiness
            return false;
    }

    public void SetMaxSize(float ms)    //not necessary, but for just in case
    {
        maxRadius = ms;
    }

    public void SetShrinkRatio(float sr)    //not necessary
    {
        shrinkRatio = sr;
    }

}
