/*
 * Shows the application version in a Text on this object. In game scenes it destroys itself unless
 * the global settings ask for the version in game.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Version : MonoBehaviour {

    string version;
    Text text;

    public string VersionNumber
    {
        get
        {
            return Application.version;  
        }
    }

    void Start () {
        if (MonoSingleton<LevelState>.instance.currentSceneData.isGameScene)
        {
            // Destroy is deferred until the end of the frame, so the text below is still set
            // first.
            if (!MonoSingleton<GameData>.instance.global.showVersionIngame)
                Destroy(this.gameObject);
        }
        text = GetComponent<Text>();
        text.text = VersionNumber;


    }
	
}
