/*
 * Shows one of two particle signals for ten seconds: a marker over an enemy or a marker at a world
 * point. SetKillSignal and SetPointerSignal each call Reset first, start a fresh timer and enable
 * their own particles. LateUpdate turns the active particles off once timer.Count returns true.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommunicationSignal : MonoBehaviour {

	public ParticleSystem KillEnemyParticles;
	public ParticleSystem PointerParticles;
	public ParticleSystem currentParticles;

	public GameObject signalQuad;
	public Image signalQuadImg;
	public bool isActive = false;
	public GARRINOTimer timer;

	void Awake(){
		if(KillEnemyParticles == null || PointerParticles == null)
		{
			Debug.LogError("KillEnemyParticles missing");
		}
		KillEnemyParticles.gameObject.SetActive(false);
		PointerParticles.gameObject.SetActive(false);
		isActive = false;

	}

	// Update is called once per frame
	void LateUpdate () {
		if(!isActive){
			return;
		}

		if(timer.Count())
		{
			currentParticles.gameObject.SetActive(false);
			isActive = false;
		}
	}

	void updateSignalQuadPos()
	{
		GameObject mainCamera = MonoSingleton<GameManager>.instance.GetMainCamera();
		Vector3 screenPos = mainCamera.GetComponent<Camera>().WorldToScreenPoint(transform.position);

		signalQuadImg = signalQuad.GetComponent<Image>();

		Vector2 size;
		size.x = Screen.width * 0.5f;
		size.y = Screen.height * 0.5f;

		size.y = signalQuadImg.mainTexture.height / 2f;

		// The quad's anchored position is set straight to the screen-space point in pixels.
		signalQuad.GetComponent<RectTransform>().anchoredPosition = screenPos;
	}

	/// <summary>
	/// Reset also detaches the object from any parent, since a kill signal is parented to its
	/// enemy.
	/// </summary>
	public void Reset()
	{
		isActive = false;
		PointerParticles.gameObject.SetActive(false);
		KillEnemyParticles.gameObject.SetActive(false);

		transform.parent = null;
	}

	public void SetKillSignal( EnemyController enemy )
	{
		Reset();
		timer = new GARRINOTimer(10f);
		// Placed five units above the enemy and parented to it, so the marker follows the enemy.
		transform.position = enemy.transform.position + Vector3.up * 5f;
		transform.parent = enemy.transform;

		currentParticles = KillEnemyParticles;
		KillEnemyParticles.gameObject.SetActive(true);

		isActive = true;
	}

	public void SetPointerSignal( Vector3 pos )
	{
		Reset();
		timer = new GARRINOTimer(10f);
		transform.position = pos;

		currentParticles = PointerParticles;
		PointerParticles.gameObject.SetActive(true);
		isActive = true;
	}

	void SignalElementUI( Vector3 pos ){
		GameObject mainCamera = MonoSingleton<GameManager>.instance.GetMainCamera();

		// Viewport coordinates run from 0 to 1 across the screen; a z below zero means the point
		// is behind the camera.
		Vector3 viewportPoint = mainCamera.GetComponent<Camera>().WorldToViewportPoint( pos );

		if(viewportPoint.x < 0 || viewportPoint.x > 1 || viewportPoint.y < 0 || viewportPoint.y > 1 || viewportPoint.z < 0)
		{
			
		}
	}
}
