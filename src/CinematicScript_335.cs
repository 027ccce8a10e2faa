/*
 * Stages a close-quarters scene between the player and Hikaru. Step1 hides every non-boss enemy in
 * the level's enemy list. It places Hikaru and then the player, fills the player's energy and
 * stops the two from colliding. It also sets the global FORCE_HIDDEN_STATE debug value to 1 and
 * turns off Hikaru's light bubble, light spheres and behavior. Step2 moves the player to a final
 * spot and plays the animation only when not skipping.
 */
using UnityEngine;

public class CinematicScript_335 : CinematicScript
{
	public GameObject hikaru;
    public GameObject hikaruSwordL;
    public GameObject hikaruSwordR;
    public GameObject particleLauncher;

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
        foreach (EnemyDataScript x in MonoSingleton<LevelState>.instance.levelEnemies)
        {
            if (!x.IsBoss())
                x.gameObject.SetActive(false);
        }

        TransformCharacter(hikaru, new Vector3(18.4f, 1f, -28.11f), Quaternion.Euler(0, -39.0117f, 0), true);
		// Hikaru must be placed first because the player's position is computed from Hikaru's
		// transform. The local offset (-1.478, 0, -2.407) puts the player to Hikaru's left and
		// behind, facing the same way.
		TransformCharacter(player, hikaru.transform.TransformPoint(new Vector3(-1.478f , 0 , -2.407f)),hikaru.transform.rotation, true);
		player.GetComponent<PlayerController>().ChangeToHand();
		player.GetComponent<ShadowSystemsController>().SetEnergy(1f, true);
		hikaru.GetComponent<HikaruController>().SwitchSwordToHand();

        Collider col1 = player.GetComponent<Collider>();
        Collider col2 = hikaru.GetComponent<Collider>();
        Physics.IgnoreCollision(col1, col2);

        MonoSingleton<GameData>.instance.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE = 1;
        hikaru.GetComponent<HikaruController>().DisableLightBubble(0.1f);
        hikaru.GetComponent<HikaruController>().DeactivateLightSpheresForced();
        hikaru.GetComponent<EnemyDataScript>().DisableBT();


    }

    void Step2()
    {
        if (!skipping)
        {
            player.GetComponent<Animator>().SetTrigger("a");
        }

        TransformCharacter(player, new Vector3(22.35f, 1.034999f, -26.37f), Quaternion.Euler(0, 182, 0), true);
        player.GetComponent<PlayerController>().VisibleVisuals();
        // Only the skipping path sets the particle launcher index, advances it twice and gives
        // both swords fixed world poses directly.
        if (skipping)
        {
            particleLauncher.GetComponent<ParticleLauncher>().SetIndex(13);
            particleLauncher.GetComponent<ParticleLauncher>().NextParticle();
            particleLauncher.GetComponent<ParticleLauncher>().NextParticle();
            hikaruSwordL.transform.position = new Vector3(21.80384f, 1.048428f, -34.94051f);
            hikaruSwordL.transform.rotation = Quaternion.Euler(0f, 33.35828f, 179.9998f);
            hikaruSwordR.transform.position = new Vector3(22.89286f, 1.048425f, -27.51291f);
            hikaruSwordR.transform.rotation = Quaternion.Euler(0f, 246.823f, 179.9998f);
        }
    }

}
