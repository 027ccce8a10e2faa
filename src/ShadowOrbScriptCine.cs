/*
 * Shrinks a light's range every frame from a coroutine started in Start, then destroys the object
 * once the range is no longer above 0.
 */
using UnityEngine;
using System.Collections;

public class ShadowOrbScriptCine : MonoBehaviour
{

    Light mylight;

    public float destroyingRange = 0.5f;
    public float decreasingRatio = 0.2f;
    public float destroyingRatio = 0.5f;

    // Use this for initialization
    void Start()
    {
        mylight = GetComponent<Light>();

        StartCoroutine("DestroyingShadow");
    }

    // Update is called once per frame
    void Update()
    {
    }

    public System.Collections.IEnumerator DestroyingShadow()
    {
        while (mylight.range > 0)
        {
            // With the defaults, a range of 1 takes 2.5 seconds at 0.2 per second to reach 0.5,
            // then 1 second at 0.5 per second to reach 0.
            if (mylight.range<destroyingRange)
            {
                mylight.range -= destroyingRatio * Time.deltaTime;
            }
            else
            {
                mylight.range -= decreasingRatio * Time.deltaTime;
            }


            yield return null;
        }

        Destroy(gameObject);
    }
}
