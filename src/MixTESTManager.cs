/*
 * Plays audio from the keyboard: each frame Update polls the keys and, on the frame a key goes
 * down, asks the AudioManager singleton for a numbered level ambience or the MusicManager
 * singleton for a music path. Keys 1 to 9 give ambience 01 to 09, 0 gives 10, and F1 to F3 give 11
 * to 13.
 */
using UnityEngine;

public class MixTESTManager : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Each check is its own if, so keys pressed in the same frame each make their own
        // PlayAmbience call, in the order written here.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/01");
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/02");
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/03");
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/04");
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/05");
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/06");
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/07");
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/08");
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/09");
        }
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            // Alpha0 comes after Alpha9 and maps to ambience 10, following the top-row key order
            // rather than the digit.
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/10");
        }
            
        if (Input.GetKeyDown(KeyCode.F1))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/11");
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/12");
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            MonoSingleton<AudioManager>.instance.PlayAmbience("Ambience/Default/Level/13");
        }

        // M calls Play twice with the same path, first with only the path and then with a
        // SetSwitch action and "area_2"; how the two calls combine is decided inside MusicManager.
        if (Input.GetKeyDown(KeyCode.M)) {
            MonoSingleton<MusicManager>.instance.Play("Music/Level/02/Stealth/1");
            MonoSingleton<MusicManager>.instance.Play("Music/Level/02/Stealth/1", AudioManager.EventAction.SetSwitch, "area_2", null);
        }
	}
}
