/*
 * Singleton entry point for the Sora fight: starting it flags the SoraController, and on the
 * master or in single player also fills its player list and turns its behaviour tree on.
 */
using UnityEngine;

public class SoraBossFightManager : MonoSingleton<SoraBossFightManager> {

    [Header("Assignable Vars")]
    public SoraController soraController;
    public SoraLeapPoint fistSLP;

    [Header("Debug")]
    public bool hideSLPsOnPlay = true;

    #region MonoBehaviour Behaviour

    void Start () {
    }
	
	void Update () {
	}
    #endregion
    #region Manager CALLS

    public void StartBossFight(){
        if (!MonoSingleton<GameManager>.instance.MultiAndNonMaster()){
            soraController.eds.PopulatePlayers();
            soraController.eds.EnableBT();
        }

        soraController.bossFightStarted = true;
    }

    public bool IsBossFightStarted(){
        return soraController.bossFightStarted;
    }
    #endregion
}
