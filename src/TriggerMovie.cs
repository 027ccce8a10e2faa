/*
 * Plays a movie through the GameManager's movie manager when a collider stays in the trigger, or
 * whenever TriggerTheMovie is called while nothing is playing, and stops it after movieDuration
 * seconds.
 */
using UnityEngine;

public class TriggerMovie : MonoBehaviour {

    public Texture movie;
    public string movie_PS4;
    public AudioClip movieAudioClip;
    public float movieDuration;
    public float delay;
    public bool isPlaying;
    public bool triggered;
    public bool fromBlack, endToBlack;
    public bool resumeCinematicEventManager;
public bool isEnabled = true;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TriggerTheMovie()
    {
        if (isPlaying) return;

        isPlaying = true;
        triggered = true;

        MonoSingleton<GameManager>.instance.GetMovieManager().Play(movieDuration, movie, movieAudioClip, delay, fromBlack, endToBlack);
        
        Invoke("EndMovie", movieDuration);
    }
    void OnTriggerStay(Collider c)
    {
        if (!enabled) return;
        if(triggered) return;
        if (isPlaying) return;
        if (!isEnabled) return;
        // Waits until time runs at normal speed; triggered is never cleared here, so the trigger
        // fires only once.
        if(Time.timeScale < 1) return;

        TriggerTheMovie();
    }
    void SetIsPlayingFalse()
    {
        isPlaying = false;
    }

    public void EndMovie() 
    {
        // Cancelling the pending call lets EndMovie be called early without a second stop later.
        CancelInvoke("EndMovie");
        if (resumeCinematicEventManager) 
            CancelInvoke("ResumeCinematicEventManager");

        MonoSingleton<GameManager>.instance.GetMovieManager().Stop(); 
        isPlaying = false;
    }
 
}
