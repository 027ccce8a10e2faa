/*
 * Runs the intro cinematic and then moves on to the first level. Start locates the "IntroAudio"
 * Fabric component and starts the cinematic audio. Update uses that component's playback time to
 * open and later close the eyes object. It loads "Level_1-1" when the player presses Start or
 * Interact, or when the audio stops after the eyes have closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using DG.Tweening;

using InControl;

public class Intro : MonoBehaviour
{
    public GameObject AragamiEyes;
    public GameObject Runes;

    bool eyesOpenedTrigger = false;
    bool eyesClosedTrigger = false;
    bool levelLaunched = false;
    Fabric.AudioComponent audioSrc;

    bool _gameAudioOn = false;

    // Use this for initialization
    void Start()
    {
        if (audioSrc == null)
        {
            audioSrc = GameObject.Find("IntroAudio").GetComponent<Fabric.AudioComponent>();
            // The cinematic is started only the first time, when audioSrc is still null.
            MonoSingleton<AudioManager>.instance.PlayCinematic("Cinematics/Intro", _gameAudioOn);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (MonoSingleton<GameManager>.instance.playerInput.Start || MonoSingleton<GameManager>.instance.playerInput.Interact)
        {
            MonoSingleton<AudioManager>.instance.StopCinematic();
            MonoSingleton<GARRINOSceneManager>.instance.LoadScene("Level_1-1");

            levelLaunched = true;
        }

        // The else-if means the close can happen only after the open flag is set. If time has
        // already passed 46 s, one frame opens the eyes and the next closes them.
        if (audioSrc.AudioSource.time > 26.5f && !eyesOpenedTrigger)
        {
            eyesOpenedTrigger = true;
            AragamiEyes.SendMessage("Open");
        }
        else if (audioSrc.AudioSource.time > 46.0f && !eyesClosedTrigger)
        {
            eyesClosedTrigger = true;
            AragamiEyes.SendMessage("Close");
            // The fade to black lasts 1.5 s, with no delay, on an InCubic ease.
            MonoSingleton<GameManager>.instance.CameraFadeToBlack(1.5f, 0.0f, true, Ease.InCubic);
        }

        // levelLaunched makes this automatic load run at most once. It also stops this load from
        // following a skip that has already loaded the level.
        if (eyesClosedTrigger && !audioSrc._isComponentActive && !levelLaunched)
        {
            levelLaunched = true;
            MonoSingleton<GARRINOSceneManager>.instance.LoadScene("Level_1-1");
        }
    }
}
