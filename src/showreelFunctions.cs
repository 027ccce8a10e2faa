/*
 * Stages a sequence of trailer shots by toggling scene objects and playing legacy Animation clips
 * on this object. Start runs init, which hides every listed object except godRayMerder and zeroes
 * the ShadowSystemsController energy of a1, a2 and a7. The parameterless methods below are not
 * called within the class, so they take effect when invoked by name from outside, as the timeline
 * note near the end suggests; each setSeq method assumes the objects left active by the shots
 * before it. Update turns queued spirit requests into iTween events on s1 and, once ChargeEnergy
 * has run, keeps filling a7's energy.
 */
using UnityEngine;
using UnityEngine.UI;

public class showreelFunctions : MonoBehaviour {
	
	/// <summary>
	/// Pending spirit effect request: -1 means none, and 1 to 5 select the matching enable_s event
	/// on s1.
	/// </summary>
	public int spirit_anim;
	
	//shadows on stage
	public GameObject a1;
	public GameObject a2;
	public GameObject a3;
	public GameObject a4;
	public GameObject a5;
	public GameObject a6;
	public GameObject a7;
	public GameObject a8;
	public GameObject a9;
	
	//extra gameobjects
	public GameObject e1;
	public GameObject e2;
	public GameObject e3;
	public GameObject e4;
	public GameObject e5;
	public GameObject e6;
	public GameObject e8;
	public GameObject e9;
	public GameObject e10;
	public GameObject e11;
	
	//yami on stage
	public GameObject y1;
	public GameObject y2;
	public GameObject y3;
	
	//speed effects
	public GameObject s1;
	public GameObject s2;
	public GameObject s3;	
	//huge shadow orb / vacuum
	
	public GameObject shadowOrb;
	
	
	//health
	public GameObject firstKill;
	
	//script kills 
	public GameObject ledgeKill;
	
	//gordes
	public GameObject godRayMerder;

	//energy
	private bool chargeEnergy = false;
	
	// Use this for initialization
	void Start () {
		init();
	}
	
	/// <summary>
	/// Every referenced object, and a ShadowSystemsController on a1, a2 and a7, must be assigned,
	/// or this reset stops partway with an exception.
	/// </summary>
	void init () {
		spirit_anim = -1;
		a1.SetActive(false);
		a2.SetActive(false);
		a3.SetActive(false);
		a4.SetActive(false);
		a5.SetActive(false);
		a6.SetActive(false);
		a7.SetActive(false);
		a8.SetActive(false);
		a9.SetActive(false);
		
		e1.SetActive(false);
		e2.SetActive(false);
		e3.SetActive(false);
		e4.SetActive(false);
		e5.SetActive(false);
		e6.SetActive(false);
		e8.SetActive(false);
		e9.SetActive(false);
		e10.SetActive(false);
		e11.SetActive(false);
		
		y1.SetActive(false);
		y2.SetActive(false);
		y3.SetActive(false);
		
		shadowOrb.SetActive(false);
		
		firstKill.SetActive(false);
		ledgeKill.SetActive(false);
		
		godRayMerder.SetActive(true);
		
		//lets make sure all of our gameobjects have their energy set to 0
		a1.GetComponent<ShadowSystemsController>().energy = 0;
		a2.GetComponent<ShadowSystemsController>().energy = 0;
		a7.GetComponent<ShadowSystemsController>().energy = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// When several digit keys go down in one frame, the later checks overwrite earlier ones,
		// so pressing 2 and 4 together gives 4.
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			spirit_anim = 1;
		}
		if (Input.GetKeyDown(KeyCode.Alpha2)) {
			spirit_anim = 2;
		}
		if (Input.GetKeyDown(KeyCode.Alpha3)) {
			spirit_anim = 3;
		}
		if (Input.GetKeyDown(KeyCode.Alpha4)) {
			spirit_anim = 4;
		}
		if (Input.GetKeyDown(KeyCode.Alpha5)) {
			spirit_anim = 5;
		}
		// Plays the chosen event once and then clears the request, so a key press or
		// enableSpiritAnim call triggers one play rather than one per frame.
		if (spirit_anim != -1) {
			switch (spirit_anim) {						
			case 1: {
				iTweenEvent.GetEvent(s1, "enable_s1").Play ();
				break;
			}
			case 2: {
				iTweenEvent.GetEvent(s1, "enable_s2").Play ();																																			
				break;
			}
			case 3: {
				iTweenEvent.GetEvent(s1, "enable_s3").Play ();																																			
				break;
			}
			case 4: {
				iTweenEvent.GetEvent(s1, "enable_s4").Play ();
				break;
			}
			case 5: {
				iTweenEvent.GetEvent(s1, "enable_s5").Play ();
				break;
			}
			}
			spirit_anim = -1;
		}
		
		// Adds 0.2 energy per second of frame time with no upper bound in this class; after 5
		// seconds a7 has gained 1.0. Nothing here resets chargeEnergy, and init, which zeroes the
		// energy, runs only from Start.
		if(chargeEnergy == true){
			a7.GetComponent<ShadowSystemsController>().energy += Time.deltaTime * 0.2f ; 
			
		}
	}
	
	/// <summary>
	/// Hides a4, the object setSeq19 turns on.
	/// </summary>
	void DisableAragami20(){
		a4.SetActive(false);
	
	}
	
	/// <summary>
	/// Shows y1, which setSeq7 hides.
	/// </summary>
	void enableYami06(){
		y1.SetActive(true);
	}
	
	
	
	void ChargeEnergy(){
	
		chargeEnergy = true;
	}
	
	
	/// <summary>
	/// Each enableSpiritAnim method activates s1, the holder of the enable_s events, and queues
	/// request N for Update to play.
	/// </summary>
	void enableSpiritAnim1(){
		s1.SetActive(true);
		spirit_anim = 1;
	}
	void enableSpiritAnim2(){
		s1.SetActive(true);
		spirit_anim = 2;
	}
	void enableSpiritAnim3(){
		s1.SetActive(true);
		spirit_anim = 3;
	}
	void enableSpiritAnim4(){
		s1.SetActive(true);
		spirit_anim = 4;
	}
	void enableSpiritAnim5(){
		s1.SetActive(true);
		spirit_anim = 5;
	}
	
    //SHOT 4 KS_trailer_shot4_1/////////////////////////
    void setSeq4(){
		// First shot: brings in a1 and the first speed effect.
		a1.SetActive(true);
		s1.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot4_1");
    }

    //SHOT 5 KS_trailer_shot5_1/////////////////////////
    void setSeq5(){
		GetComponent<Animation>().Play("KS_trailer_shot5_1");
    }
	
    //SHOT 6 KS_trailer_shot6_1/////////////////////////
    void setSeq6(){
		// Swaps a1 and s1 from shot 4 for a2 and s2.
		a1.SetActive(false);
		a2.SetActive(true);
		s1.SetActive(false);
		s2.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot6_1");
    }

    //SHOT 7 KS_trailer_shot7_1/////////////////////////
    void setSeq7(){
		s2.SetActive(false);
		y1.SetActive(false);
		y2.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot7_1");
    }

    //SHOT 8 KS_trailer_shot8_1/////////////////////////
    void setSeq8(){
		a2.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot8_1");
		
    }

    //SHOT 9 KS_trailer_shot9_1/////////////////////////
    void setSeq9(){
		GetComponent<Animation>().Play("KS_trailer_shot9_1");
    }
	

    //SHOT 16 KS_trailer_shot16_1/////////////////////////
    void setSeq16(){
		a2.SetActive(false);
		y2.SetActive(false);
		s3.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot16_1");
    }
	

    //SHOT 17 KS_trailer_shot17_1/////////////////////////
    void setSeq17(){
		a3.SetActive(true);
	    godRayMerder.SetActive(false);
		GetComponent<Animation>().Play("KS_trailer_shot17_1");
    }

    //SHOT 19 KS_trailer_shot19_1/////////////////////////
    void setSeq19(){
		// Retires the shot 16 and 17 objects s3 and a3 before bringing in e1 and a4.
		s3.SetActive(false);
		a3.SetActive(false);
		e1.SetActive(true);
		a4.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot19_1");
    }

    //SHOT 20 KS_trailer_shot20_1////////////////////////
    void setSeq20(){
		e1.SetActive(false);
		e2.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot20_1");
    }
	

    //SHOT 23 KS_trailer_shot23_1/////////////////////////
    void setSeq23(){
		a4.SetActive(false);
		e1.SetActive(false);
		e2.SetActive(false);
		a8.SetActive(true);
		e3.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot23_1");
    }
	
	
    //SHOT 25 KS_trailer_shot25_1/////////////////////////
    void setSeq25(){
		e3.SetActive(false);
		a8.SetActive(false);
		firstKill.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot25_1");	
    }

    //SHOT 29 KS_trailer_shot29_1/////////////////////////
    void setSeq29(){
		firstKill.SetActive(false);
		ledgeKill.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot29_1");
    }
	

    //SHOT 32 KS_trailer_shot32_1/////////////////////////
    void setSeq32(){
		ledgeKill.SetActive(false);
		e2.SetActive(false);
		e3.SetActive(false);
		a8.SetActive(false);
		a9.SetActive(true);
		e5.SetActive(true);	
		GetComponent<Animation>().Play("KS_trailer_shot32_1");
		
    }

    //SHOT 32.2 KS_trailer_shot32_2///////////////////////
    void setSeq32_2(){
		// a9 stays active from shot 32; only the effect object moves from e5 to e6.
		a9.SetActive(true);
		e5.SetActive(false);	   	  
		e6.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot32_2");
		
    }
	

    //SHOT 33 KS_trailer_shot33_1//////////////////////////
    void setSeq33(){
		a9.SetActive(false);
		e6.SetActive(false);
		e4.SetActive(true);	
		a5.SetActive(true);
		shadowOrb.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot33_1");
    }

    //SHOT 34 KS_trailer_shot34_1//////////////////////////
    void setSeq34(){
		// Clears the shot 33 objects e4, a5 and the orb, then brings in a6 together with e6 and e8
		// to e11.
		e4.SetActive(false);
		a5.SetActive(false);
		shadowOrb.SetActive(false);
		a6.SetActive(true);
		e6.SetActive(true);
		e8.SetActive(true);
		e9.SetActive(true);
		e10.SetActive(true);
		e11.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot34_1");
    }
	
    //SHOT 35 KS_trailer_shot35_1//////////////////////////
    void setSeq35(){
		// a7 becomes visible here; its energy is the value ChargeEnergy makes Update fill.
		a6.SetActive(false);
		a7.SetActive(true);
		y2.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot35_1");
    }
	
    //SHOT 36 KS_trailer_shot36_1//////////////////////////
    void setSeq36(){
		y2.SetActive(false);
		y3.SetActive(true);
		GetComponent<Animation>().Play("KS_trailer_shot36_1");
    }

    //SHOT 37 KS_trailer_shot37_1//////////////////////////
    void setSeq37(){
		GetComponent<Animation>().Play("KS_trailer_shot37_1");
    }
	
	//do this script on animation timeline
	void triggerJump() {
		// a9 needs an Animator with a Jump trigger; in the forward order a9 is active from
		// setSeq32 until setSeq33 hides it.
		a9.GetComponent<Animator>().SetTrigger("Jump");
	}	
}
