/*
 * Drives one character's facial blend shapes on the inherited headRenderer through DOTween tweens,
 * each fed a setter from the base class. Every emotion method tweens the same thirteen shapes (2,
 * 4, 5, 6, 7, 8, 9, 10, 11, 16, 17, 18 and 27) over one second. It sends each to zero or to its
 * preset weight, so switching emotions replaces the previous pose entirely, whatever came before.
 * The eye shapes 23 and 24 are kept apart from these presets. Blink, CloseEyes and OpenEyes drive
 * them, and Blink reschedules itself at random intervals.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class HikaruBlendShapesScript : BlendShapesScript
{

    /// <summary>
    /// Adds nothing to the base start-up; it stays as an explicit override so behaviour specific to
    /// this character has a place to go.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// The empty body replaces the base LateUpdate, and base.LateUpdate is not called, so none of
    /// the base class's per-frame late work runs for this character.
    /// </summary>
    protected override void LateUpdate()
    {
        
    }


    #region Eyes Functions

    /// <summary>
    /// Left empty on purpose, so the base eye-movement behaviour is suppressed for this character
    /// rather than inherited.
    /// </summary>
    public override void MoveEyes()
    {
        //nothing to do
    }


    /// <summary>
    /// Each call plays one blink and then schedules the next one, so a single first call keeps
    /// blinking going until Invoke is cancelled or the object is disabled.
    /// </summary>
    public override void Blink()
    {
        // The tween runs from shape 0's current weight up to 100 in 0.1 s, and the yoyo loop then
        // plays it back down, so one blink takes 0.2 s in total. The values go through
        // AnimateBlink, which writes them to shapes 23 and 24, not to shape 0.
        DOTween.To(AnimateBlink, headRenderer.GetBlendShapeWeight(0), 100, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
        // The delay is drawn again on each call. For example, a draw of 6.4 gives the next blink
        // 6.4 s from now, so blinks land between 3 and 10 seconds apart.
        Invoke("Blink", UnityEngine.Random.Range(3f, 10f));
    }

    #endregion



    /// <summary>
    /// Defers entirely to the base implementation; nothing here resets shapes 23 or 24 on top of
    /// it.
    /// </summary>
    public override void ClearAllBlendShapes()
    {
        base.ClearAllBlendShapes();
    }


    #region Emotions Functions

    /// <summary>
    /// Like every emotion below, this starts each tween from the shape's current weight. If shape 9
    /// sits at 50 after EmotionSmile, it rises from 50 to 80 here over one second.
    /// </summary>
    public override void EmotionScared()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 0, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 0, 1);

        // These five shapes are the ones this emotion raises; the block above zeroes the other
        // eight of the shared thirteen.
        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 35, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 80, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 15, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 15, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 25, 1);
    }


    /// <summary>
    /// Differs from EmotionSerious only in that shapes 18 and 27 go to zero here, while shapes 5,
    /// 10 and 11 reach the same 70, 50 and 50.
    /// </summary>
    public override void EmotionWorried()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 0, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 70, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 50, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 50, 1);
    }


    /// <summary>
    /// This is the only emotion that raises shape 2; every other emotion tweens it back to zero.
    /// </summary>
    public override void EmotionSmile()
    {
        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 0, 1);
        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 0, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 0, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        // Shape 2 goes fully to 100 while shape 9 stops at 50. After EmotionScared, shape 9
        // therefore falls from 80 to 50 rather than to zero.
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 100, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 50, 1);
    }


    /// <summary>
    /// Shape 17 reaches 100 here, as it also does in EmotionFurious.
    /// </summary>
    public override void EmotionSurprise()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 35, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 50, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 50, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 100, 1);
    }


    /// <summary>
    /// Shares the targets of shapes 5, 10 and 11 with EmotionWorried and adds partial weights on 18
    /// and 27.
    /// </summary>
    public override void EmotionSerious()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 0, 1);

        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 70, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 50, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 50, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 50, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 15, 1);
    }


    /// <summary>
    /// Shape 18 goes to its full 100 here; other emotions that use it stop at 50.
    /// </summary>
    public override void EmotionSuspecting()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 0, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 30, 1);
        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 20, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 100, 1);
    }


    /// <summary>
    /// Four shapes are held at an even 50. Note that shapes 16 and 17 are raised only here and in a
    /// few other emotions.
    /// </summary>
    public override void EmotionThinking()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 0, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 0, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 50, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 50, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 50, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 50, 1);
    }


    /// <summary>
    /// Shares shapes 4, 5, 6 and 18 and their targets with EmotionFurious. The difference is that
    /// shapes 7 and 17 go to zero here instead of to 100.
    /// </summary>
    public override void EmotionAngry()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 0, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 100, 1);
        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 100, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 15, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 50, 1);
    }


    /// <summary>
    /// Builds on the EmotionAngry pose by also driving shapes 7 and 17 to 100.
    /// </summary>
    public override void EmotionFurious()
    {
        DOTween.To(AnimateBS_02, headRenderer.GetBlendShapeWeight(2), 0, 1);
        DOTween.To(AnimateBS_08, headRenderer.GetBlendShapeWeight(8), 0, 1);
        DOTween.To(AnimateBS_09, headRenderer.GetBlendShapeWeight(9), 0, 1);
        DOTween.To(AnimateBS_10, headRenderer.GetBlendShapeWeight(10), 0, 1);
        DOTween.To(AnimateBS_11, headRenderer.GetBlendShapeWeight(11), 0, 1);
        DOTween.To(AnimateBS_16, headRenderer.GetBlendShapeWeight(16), 0, 1);
        DOTween.To(AnimateBS_27, headRenderer.GetBlendShapeWeight(27), 0, 1);

        DOTween.To(AnimateBS_04, headRenderer.GetBlendShapeWeight(4), 100, 1);
        DOTween.To(AnimateBS_05, headRenderer.GetBlendShapeWeight(5), 100, 1);
        DOTween.To(AnimateBS_06, headRenderer.GetBlendShapeWeight(6), 15, 1);
        DOTween.To(AnimateBS_07, headRenderer.GetBlendShapeWeight(7), 100, 1);
        DOTween.To(AnimateBS_17, headRenderer.GetBlendShapeWeight(17), 100, 1);
        DOTween.To(AnimateBS_18, headRenderer.GetBlendShapeWeight(18), 50, 1);
    }




    #endregion


    #region Helper Functions

    /// <summary>
    /// The parameter x is not read; the eyes always close over one second and fully, to 100.
    /// </summary>
    public override void CloseEyes(float x)
    {
        // These are the same two shapes AnimateBlink writes. A blink that starts while the eyes
        // are closed also sets their weights for its 0.2 s, so the two tweens write the same
        // values together.
        DOTween.To(AnimateBS_23, headRenderer.GetBlendShapeWeight(23), 100, 1);
        DOTween.To(AnimateBS_24, headRenderer.GetBlendShapeWeight(24), 100, 1);
    }


    /// <summary>
    /// As in CloseEyes, x is not read, and both shapes return to zero over one second from wherever
    /// they currently are.
    /// </summary>
    public override void OpenEyes(float x)
    {
        DOTween.To(AnimateBS_23, headRenderer.GetBlendShapeWeight(23), 0, 1);
        DOTween.To(AnimateBS_24, headRenderer.GetBlendShapeWeight(24), 0, 1);
    }


    /// <summary>
    /// Fans a single tweened value out to both eye shapes so they stay in step. Without it, Blink
    /// would need two separate tweens for the two shapes.
    /// </summary>
    protected override void AnimateBlink(float x)
    {
        AnimateBS_23(x);
        AnimateBS_24(x);
    }
    
    #endregion
}
