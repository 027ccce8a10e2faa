/*
 * Spawns light-leap effects from the leapRoot and leaptrail prefabs. LL_Start places a leapRoot
 * copy and numtrails trails in a new group under parent; LL_end detaches that group, spawns a
 * closing leapRoot and destroys the group 0.5 s later, so LL_end needs TrailGroup to be set first.
 * OD_leap runs LL_Teleport, which flies a trail group from origin to destiny and brackets the
 * flight with effects and audio events.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class LightLeapController : MonoBehaviour {
    public GameObject leapRoot;

    public GameObject leaptrail;
    public GameObject parent;

    public int numtrails = 1;

    public Transform origin;
    public Transform destiny;
    public float RandomRangeTrail;

    private GameObject TrailGroup;

    public bool debugEnabled;

    // Use this for initialization
    void Start () {

	
		// Without an assigned parent, the effects spawn at this object.
		if (parent == null) {
			parent = this.gameObject;
		}

	}
	
	// Update is called once per frame
	void Update () {
        // Keypad 3 and 4 start and end a leap, but only when debugEnabled is set.
        if (!debugEnabled)
            return;

		if (Input.GetKeyDown(KeyCode.Keypad3)){
			LL_Start ();
		}

		if (Input.GetKeyDown(KeyCode.Keypad4)){
			LL_end ();
		}
	}

	public void LL_Start(){

		GameObject LeapStart = Instantiate (leapRoot, parent.transform.position, parent.transform.rotation) as GameObject;
		LeapStart.SetActive (true);

        // Create Group of Trails
        TrailGroup = new GameObject("TrailsGroup");
        // Parenting the group makes its trails follow parent until LL_end detaches it.
        TrailGroup.transform.SetParent(parent.transform);

        for (int i = 0; i < numtrails; i++) {

			//asigno la posicion, rotacion y scala
			GameObject LeapTrail_ob = Instantiate (leaptrail, parent.transform.position, parent.transform.rotation) as GameObject;

			//define como hijo de TrailGroup
            LeapTrail_ob.transform.SetParent(TrailGroup.transform);

            LeapTrail_ob.SetActive(true);

        }

	}

	public void LL_end(){

		//desasigna el grupo de trails
		TrailGroup.transform.SetParent(null);

		GameObject leapend = Instantiate (leapRoot, parent.transform.position,this.gameObject.transform.rotation) as GameObject;
		leapend.SetActive (true);

		//desasigna el grupo de trails
		TrailGroup.transform.SetParent(null);
		StartCoroutine (KillGO (TrailGroup, 0.5f));

	}


	//influencer en personaje

	public void OD_leap(float duration){
		StartCoroutine (LL_Teleport (duration));
	}

	IEnumerator LL_Teleport( float duration = 0.6f) {
        
        //define la aparición del leapRoot en posicion del origen
        GameObject LeapStart = Instantiate(leapRoot, origin.position, origin.rotation) as GameObject;
		LeapStart.SetActive (true);

		if (LeapStart != null) {
			MonoSingleton<AudioManager>.instance.PostEvent ("Enemies/Sora/Teleport", LeapStart.gameObject);
		}

		MonoSingleton<AudioManager>.instance.PostEvent ("Enemies/Sora/VO/Teleport", LeapStart.gameObject);

		TrailGroup = new GameObject("TrailsGroup");
        TrailGroup.tag = "Temp";

    


        // The group has no parent, so DOMove moves it in world space.
        TrailGroup.transform.position = origin.position;
        
        for (int i = 0; i < numtrails; i++) {
            
			//asigno la posicion, rotacion y scala
			GameObject LeapTrail_ob = Instantiate (leaptrail, TrailGroup.transform.position, TrailGroup.transform.rotation) as GameObject;
            
			//define como hijo de TrailGroup
            LeapTrail_ob.transform.SetParent(TrailGroup.transform);
            
            LeapTrail_ob.SetActive(true);
            
        }

		// The tween and the wait below share duration, so the group reaches destiny before it is
		// scheduled for destruction.
		TrailGroup.transform.DOMove (destiny.position, duration);


		yield return new WaitForSeconds (duration);

		StartCoroutine (KillGO (TrailGroup,0.5f));

		GameObject leapend = Instantiate (leapRoot, destiny.position, destiny.rotation) as GameObject;
		leapend.SetActive (true);




	}

	/// <summary>
	/// Waits delay seconds of scaled time, then destroys victim together with its children.
	/// </summary>
	IEnumerator KillGO(GameObject victim, float delay){
		yield return new WaitForSeconds (delay);

		Destroy(victim);
	}

	void Dissolvetrails (){
		
	}





}
