/*
 * Moves the object along a path using a DOTween Catmull-Rom tween with the id "RavenPath", and
 * fires Animator triggers for take-off, flight and landing. FlyPath stores the path, then runs the
 * Fly coroutine, which waits, takes off and starts the tween. LinkFly kills any running
 * "RavenPath" tween and starts a new one at once. Each time the tween updates, UpdateFlight adds
 * to a timer and lands the bird about one second before the path's duration ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class Raven : MonoBehaviour
{
	/// <summary>
	/// Set by TakeOff and LinkFly and cleared by Land. Land checks it so the Land trigger fires
	/// only once per flight, and Fly checks it so take-off is not triggered again.
	/// </summary>
	private bool isFlying;

	private Animator anim;
	public Ease easeType = Ease.InQuad;
	/// <summary>
	/// Seconds added up by UpdateFlight since the last TakeOff or LinkFly, both of which reset it
	/// to zero.
	/// </summary>
	public float timeFlying = 0.0f;

	private Vector3[] currentPath;
	private Vector3 currentTargetPosition;

	private float pathDuration = 0.0f;
	private float pathDelay = 0.0f;

	void Awake()
	{	
		anim = GetComponent<Animator> ();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void FlyPath(Vector3[] path, float duration = 0, float delay = 0)
	{
		currentPath = path;
		pathDuration = duration;
		pathDelay = delay;

		// Turns the Animator back on in case Pause turned it off.
		this.GetComponent<Animator> ().enabled = true;
		StartCoroutine (Fly ());
	}

	public void Pause()
	{
		// Pause and Resume act on every tween with the id "RavenPath", which Fly and LinkFly both
		// set. The Animator is frozen and restarted along with the tween.
		DOTween.Pause ("RavenPath");
		this.GetComponent<Animator> ().enabled = false;
	}

	public void Resume()
	{
		DOTween.Play ("RavenPath");
		this.GetComponent<Animator> ().enabled = true;
	}

	IEnumerator Fly()
	{
		yield return new WaitForSeconds (pathDelay);

		if (!isFlying)
		{	
			TakeOff ();
		}
			

		// Waits one frame at a time until layer 0 of the Animator is in the state named TakeOff,
		// so the tween starts only once that animation is playing.
		while (!anim.GetCurrentAnimatorStateInfo (0).IsName ("TakeOff"))
			yield return null;

		// The path resolution is 10. SetLookAt(0.01f) points the object at a spot just ahead on
		// the path. SetOptions leaves position free and locks rotation on the X axis.
		transform.DOPath (currentPath, pathDuration, PathType.CatmullRom, PathMode.Full3D, 10)
			.SetEase (easeType)
			.SetLookAt (0.01f)
			.OnUpdate (UpdateFlight)
			.OnComplete (Land)
			.SetId ("RavenPath")
			.SetOptions (AxisConstraint.None, AxisConstraint.X);
	}

	public void LinkFly(SpiritPath path)
	{
		currentPath = path.GetPath ();
		pathDuration = path.pathDuration;
		pathDelay = 0f;

		timeFlying = 0f;

		anim.SetTrigger ("Fly");

		isFlying = true;

		// Killing the old tween first stops two flights from moving the transform at the same
		// time.
		DOTween.Kill ("RavenPath");

		transform.DOPath (currentPath, pathDuration, PathType.CatmullRom, PathMode.Full3D, 10)
				.SetEase (easeType)
				.SetLookAt (0.01f)
				.OnUpdate (UpdateFlight)
				.OnComplete (Land)
				.SetId ("RavenPath")
				.SetOptions (AxisConstraint.None, AxisConstraint.X);
	}

	void UpdateFlight()
	{
		timeFlying += Time.deltaTime;

		// Example: with a pathDuration of 5, Land is called once timeFlying passes 4. With a
		// duration under 1 it is called on the first update. Because Land checks isFlying, these
		// later calls and the OnComplete call fire no extra trigger.
		if (pathDuration - timeFlying < 1f || timeFlying > pathDuration)
		{
			Land ();
		}
	}

	public void TakeOff()
	{
		anim.SetTrigger ("TakeOff");

		isFlying = true;
		timeFlying = 0f;
	}

	public void Land()
	{
		if (!isFlying)
			return;

		anim.SetTrigger ("Land");

		isFlying = false;
	}
}
