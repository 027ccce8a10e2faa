using UnityEngine;

public class SentryAutomaton : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		//Simple input for the aim states
		Animator anim = GetComponent<Animator> ();


		// Debug keys: H aims, J shoots, and K and L both send EndShot.
		if (Input.GetKeyDown (KeyCode.H))
		{
			anim.SetTrigger ("QuickAim");
		}
		else if (Input.GetKeyDown (KeyCode.J))
		{
			anim.SetTrigger ("Shot");
		}
		else if (Input.GetKeyDown (KeyCode.K))
		{
			anim.SetTrigger ("EndShot");
		}
		else if (Input.GetKeyDown (KeyCode.L))
		{
			anim.SetTrigger ("EndShot");
		}
	}
}
