/*
 * Step1 pins Hikaru and the player to fixed facing positions, sheathes the player's weapon and
 * fills the player's energy. Step2 applies the same two placements again. ExecuteScript registers
 * both steps once and calls Step().
 */
using UnityEngine;

public class CinematicScript_335a : CinematicScript
{
	GameObject cam;
	public GameObject hikaru;

	// Use this for initialization
	override public void Start() {
		base.Start();
	}

	override public void ExecuteScript() {

		if(executed == true){
			return;
		}
		executed = true;

		//Cinematic Steps
		AddCinematicStep(Step1);
        AddCinematicStep(Step2);

        Step();
	}

	void Step1()
	{
        TransformCharacter(hikaru, new Vector3(22.35f, 1f, -29.01592f), Quaternion.Euler(0, 354.5742f, 0), true);
        // Same player position and rotation that CinematicScript_335 Step2 uses.
        TransformCharacter(player, new Vector3(22.35f, 1.034999f, -26.37f), Quaternion.Euler(0, 182, 0), true);
		player.GetComponent<PlayerController>().ChangeToSheathe();
		player.GetComponent<ShadowSystemsController>().SetEnergy(1f, true);

    }

    void Step2()
    {
        
        TransformCharacter(hikaru, new Vector3(22.35f, 1f, -29.01592f), Quaternion.Euler(0, 354.5742f, 0), true);
        TransformCharacter(player, new Vector3(22.35f, 1.034999f, -26.37f), Quaternion.Euler(0, 182, 0), true);

    }

}
