/*
 * Poses Hikaru and the player while stepping the main camera through the children of CameraTs.
 * Hikaru's behavior stays off from Step1 until EndScript turns it back on. Step1 places both
 * characters and moves to the first camera, and Step2 only logs. Step3 sets the player's teleport
 * normal and, unless skipping, leaps the player to AragamiFinalT.
 */
using UnityEngine;

public class CinematicScript_Hikaru : CinematicScript
{
	GameObject cam;

    public GameObject hikaru;
    public Transform HikaruT;
    public Transform AragamiFinalT;
    public Transform CameraTs;

    int numCamera = 0;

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
        AddCinematicStep(Step3);

        Step();
	}

	void Step1()
	{
        Debug.Log("Step 1");
        hikaru.transform.position = HikaruT.position;
        hikaru.transform.rotation = HikaruT.rotation;
        // The player is placed relative to Hikaru, 0.85 units to its left and 2.2 behind, and
        // turned 50 degrees further around Y.
        player.transform.position = hikaru.transform.TransformPoint(new Vector3(-0.85f, 0f, -2.2f));
        player.transform.rotation = hikaru.transform.rotation * Quaternion.Euler(0, 50f, 0);
        hikaru.GetComponent<EnemyDataScript>().DisableBT();
        NextCamera();
    }

    void Step2()
    {
        Debug.Log("Step 2");
    }

    void Step3()
    {
        Debug.Log("Step 3");
        player.GetComponent<PlayerController>().teleportNormal = new Vector3(-55, 0, 16).normalized;
        if (!skipping)	
            player.GetComponent<ShadowSystemsController>().LeapCinematic(AragamiFinalT.position, AragamiFinalT.rotation.eulerAngles, 0f, string.Empty);
    }

    public override void EndScript()
    {
        base.EndScript();
        hikaru.GetComponent<EnemyDataScript>().EnableBT();
    }

    public void NextCamera()
    {
        // numCamera counts the children already used. Past the last child the call does nothing
        // rather than index out of range.
        if (numCamera >= CameraTs.childCount)
            return;

        Camera.main.transform.position = CameraTs.GetChild(numCamera).position;
        Camera.main.transform.rotation = CameraTs.GetChild(numCamera).rotation;
        numCamera++;
    }
}
