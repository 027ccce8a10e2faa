/*
 * Introduces Sora and starts its boss fight. Step0 places Sora, turns on its Model and Effects
 * children, hands SoraFX the leap transforms and starts the leap at full shine. Step1 shows the
 * character title unless skipping, and Step2 removes it if it is shown. Step3 switches the arrow,
 * clears shine, starts the fight through soraBFM and triggers the chapter title. Step4 moves up to
 * two players to their end transforms.
 */
using UnityEngine;

public class CinematicScript_431 : CinematicScript
{
	public GameObject sora;

	public GameObject characterTitle;

	public Transform leapOrigin, leapEnd;

    public SoraBossFightManager soraBFM;

    public Transform aragami1PosEnd;
    public Transform aragami2PosEnd;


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
		AddCinematicStep(Step0);
		AddCinematicStep(Step1);
        AddCinematicStep(Step2);


        AddCinematicStep(Step3);
		AddCinematicStep(Step4);

		Step();
	}

	void Step0() {
		TransformCharacter(sora, new Vector3(-5.218f,12.536f,41.772f), Quaternion.Euler(0,176.3398f,0f), true);
		sora.transform.FindChild("Model").gameObject.SetActive(true);
		sora.transform.FindChild("Effects").gameObject.SetActive(true);
		sora.GetComponent<SoraFX>().LeapOrigin=leapOrigin;
		sora.GetComponent<SoraFX>().LeapEnd=leapEnd;
		sora.GetComponent<SoraFX>().SetShine(1f);
		sora.GetComponent<SoraFX>().doLeapCinematic(0.6f);
		sora.GetComponent<SoraController>().DestroyLightArrow();
	}

	void Step1()
	{


		// characterTitle is optional, and the null check lets the scene run without it.
		if(characterTitle && !skipping)
			characterTitle.SetActive(true);

	}

	void Step2()
	{

		// Checking activeSelf means nothing is deleted when Step1 was skipped.
		if(characterTitle && characterTitle.activeSelf)
			characterTitle.GetComponent<UICharacterTitle>().DeleteUITitle();

	}
		
	void Step3()
	{
        sora.GetComponent<SoraFX>().SwitchCineArrow();
        sora.GetComponent<SoraFX>().SetShine(0f);
        soraBFM.StartBossFight();
        gm.GetChapterTitleUI().TriggerTitle(MonoSingleton<LevelState>.instance.currentSceneData.GetTranslatedTitle(), 5f, 1f);
    }

    void Step4()
    {
        // players[0] and players[1] are indexed directly, so the players collection must hold at
        // least two entries, although either entry may be null. Each end transform is optional.
        if (aragami1PosEnd != null && MonoSingleton<GameManager>.instance.players[0] != null)
        {
            MonoSingleton<GameManager>.instance.players[0].transform.position = aragami1PosEnd.position;
            MonoSingleton<GameManager>.instance.players[0].transform.rotation = aragami1PosEnd.rotation;
        }

        if (aragami2PosEnd != null && MonoSingleton<GameManager>.instance.players[1] != null)
        {
            MonoSingleton<GameManager>.instance.players[1].transform.position = aragami2PosEnd.position;
            MonoSingleton<GameManager>.instance.players[1].transform.rotation = aragami2PosEnd.rotation;
        }

    }

}
