/*
 * Makes this object a visibility probe for music. Start gives it a MeshRenderer with shadows and
 * probes off, hands it to the scene's MusicOnTrigger, then deactivates it. While it is active,
 * becoming visible or invisible to a camera is reported to that MusicOnTrigger.
 */
using UnityEngine;

public class AudioOnScreenObject : MonoBehaviour
{
    MusicOnTrigger m_musicOnTrigger;

	[HideInInspector] public GameObject m_onScreenGameObject;

	// Use this for initialization
	void Start ()
	{
        // Unity sends OnBecameVisible and OnBecameInvisible only to objects with a renderer, which
        // is why one is added here.
        MeshRenderer meshRenderer = (MeshRenderer)gameObject.AddComponent(typeof (MeshRenderer));

		meshRenderer.receiveShadows = false;
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.useLightProbes = false;
		meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

		// FindObjectOfType returns the first active MusicOnTrigger; the next line needs one to
		// exist.
		m_musicOnTrigger = (MusicOnTrigger) FindObjectOfType(typeof (MusicOnTrigger));
		m_musicOnTrigger.m_screenObject = gameObject;
        m_onScreenGameObject = gameObject;

		// An inactive object gets no visibility callbacks until something reactivates it.
		m_onScreenGameObject.SetActive(false);
	}

	void OnBecameVisible()
	{
        m_musicOnTrigger.OnStingerObjectSeen(gameObject, true) ;
	}

	void OnBecameInvisible()
	{
        m_musicOnTrigger.OnStingerObjectSeen(gameObject, false);
    }

    public void DestroyThis()
    {
        Destroy(gameObject);
    }
}
