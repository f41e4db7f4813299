// Stands in for DOTween (Demigiant's tween engine): the Ease, LoopType and RotateMode enums and the
// easing curves, written from the game's calls.

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        /// <summary>Each angle takes the shortest way (at most 180 degrees).</summary>
        Fast
    }

    internal static class EaseCurve
    {
        /// <summary>Eased progress for t in [0, 1]; 0 maps to 0 and 1 to 1.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                default: return t;
            }
        }
    }
}
