/*
 * A cinematic segment that plays a movie texture with its audio clip through the GameManager's
 * movie manager and ends itself after movieDuration seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MovieSegment : CinematicSegment
{
    #region Options
    [Header("Movie")]
    public Texture movie;
    public string movie_PS4;
    public int priority_PS4;
    public AudioClip movieAudioClip;
    public float movieDuration;

    #endregion

    #region UPDATES


    // Use this for initialization
    public override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // Starts a fade to black once, ahead of the movie's end by fadeOnEndTimeCustom seconds, or
        // by 1 second when that is not positive. Example: duration 10 with custom 0 fades at 9;
        // with custom 2 it fades at 8.
        if (movie && fadeOnEnd)
        {
            if (timeElapsed >= movieDuration - (fadeOnEndTimeCustom > 0 ? fadeOnEndTimeCustom : 1) && !fadeOutTriggered)
            {
                MonoSingleton<GameManager>.instance.CameraFadeToBlack(1f, 0, false, Ease.InCubic);
                fadeOutTriggered = true;
            }
        }
    }

    public override void InjectAragami() { }

    public override void StartSegment()
    {
        StartSegmentPre();
        if (movie != null)
        {

            MonoSingleton<GameManager>.instance.GetMovieManager().Play(movieDuration, movie, movieAudioClip, 0, false, false);
            // EndSegment is scheduled movieDuration seconds later; without a movie only the pre
            // and post steps run.
            Invoke("EndSegment", movieDuration);
        }

        StartSegmentPost();
    }

    public override void EndSegment()
    {
        EndSegmentPre();

        if (movie != null)
        {
            MonoSingleton<GameManager>.instance.GetMovieManager().Stop();
        }

        EndSegmentPost();
    }

    #endregion
}
