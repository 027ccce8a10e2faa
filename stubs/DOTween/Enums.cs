// Stand-in for DOTween (DG.Tweening), written for this game's calls.
namespace DG.Tweening
{
    /// <summary>Called by a tween at start, on each update and on completion.</summary>
    public delegate void TweenCallback();

    /// <summary>The easing curves; each is computed by Core.Easing.EaseManager.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    /// <summary>How a tween with more than one loop plays its following loops.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    /// <summary>How the waypoints of a DOPath are joined.</summary>
    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>The space a DOPath orients in.</summary>
    public enum PathMode
    {
        Full3D
    }

    /// <summary>How DORotate reaches its end rotation.</summary>
    public enum RotateMode
    {
        Fast
    }

    /// <summary>Axes that a tween leaves untouched (path options) or is limited to (DOLookAt).</summary>
    [System.Flags]
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Reads the value a tween animates.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the value a tween animates.</summary>
    public delegate void DOSetter<in T>(T pNewValue);
}
