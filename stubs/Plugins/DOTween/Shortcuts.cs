// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and the UI module): tweens of a
// Transform's position, scale and rotation, a RectTransform's anchored position and an Image's alpha, each from
// the value at its start to the end value; DOKill stops a target's tweens.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static TweenerCore<T1, T2, TOptions> Make<T1, T2, TOptions>(object target, float duration, Func<Action<float>> begin)
            where TOptions : struct
        {
            var t = new TweenerCore<T1, T2, TOptions>(target, duration, begin);
            TweenManager.Add(t);
            return t;
        }

        internal static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;

        internal static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        // ---- position ------------------------------------------------------------------------
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.position;
                return t => target.position = Snap(Vector3.LerpUnclamped(from, endValue, t), snapping);
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.position.x;
                return t =>
                {
                    Vector3 p = target.position;
                    p.x = Snap(Mathf.LerpUnclamped(from, endValue, t), snapping);
                    target.position = p;
                };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return t => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, t), snapping);
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.localPosition.x;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    p.x = Snap(Mathf.LerpUnclamped(from, endValue, t), snapping);
                    target.localPosition = p;
                };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    p.y = Snap(Mathf.LerpUnclamped(from, endValue, t), snapping);
                    target.localPosition = p;
                };
            });

        // ---- scale ---------------------------------------------------------------------------
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Vector3.LerpUnclamped(from, endValue, t);
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                float from = target.localScale.x;
                return t =>
                {
                    Vector3 s = target.localScale;
                    s.x = Mathf.LerpUnclamped(from, endValue, t);
                    target.localScale = s;
                };
            });

        /// <summary>Pushes the scale by <paramref name="punch"/> and springs it back, ending at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.localScale;
                int swings = Mathf.Max(1, vibrato);
                // elasticity is never read, so the scale swings equally to either side of its
                // start while the swing shrinks linearly to nothing; in DOTween, elasticity sets
                // how far the backward swing passes the start, and at 0 it never passes it.
                return t => target.localScale = t >= 1f ? from : from + punch * (Mathf.Sin(Mathf.PI * t * swings) * (1f - t));
            });

        // ---- rotation ------------------------------------------------------------------------
        static Vector3 ShortestTurn(Vector3 from, Vector3 to) =>
            new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));

        /// <summary>
        /// The mode argument is never read, so every call turns each Euler axis by its shortest
        /// angle; DOTween, unlike this stub, honors its other modes, such as FastBeyond360 turning
        /// the full amount past 360 degrees and the additive modes adding the value to the current
        /// rotation.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                Vector3 from = target.eulerAngles, turn = ShortestTurn(from, endValue);
                return t => target.eulerAngles = t >= 1f ? endValue : from + turn * t;
            });

        /// <summary>
        /// As in DORotate, mode is ignored, so local rotations also take the shortest turn on each
        /// axis whatever mode is passed.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles, turn = ShortestTurn(from, endValue);
                return t => target.localEulerAngles = t >= 1f ? endValue : from + turn * t;
            });

        // ---- control -------------------------------------------------------------------------
        /// <summary>Stops the tweens playing on <paramref name="target"/>, without completing them.</summary>
        public static int DOKill(this Component target) => TweenManager.Kill(target);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Make<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return t =>
                {
                    Vector2 p = Vector2.LerpUnclamped(from, endValue, t);
                    target.anchoredPosition = new Vector2(ShortcutExtensions.Snap(p.x, snapping), ShortcutExtensions.Snap(p.y, snapping));
                };
            });

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Make<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                float from = target.anchoredPosition.x;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = ShortcutExtensions.Snap(Mathf.LerpUnclamped(from, endValue, t), snapping);
                    target.anchoredPosition = p;
                };
            });

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Make<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                float from = target.anchoredPosition.y;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.y = ShortcutExtensions.Snap(Mathf.LerpUnclamped(from, endValue, t), snapping);
                    target.anchoredPosition = p;
                };
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false) =>
            ShortcutExtensions.Make<Vector3, Vector3, VectorOptions>(target, duration, () =>
            {
                Vector3 from = target.anchoredPosition3D;
                return t => target.anchoredPosition3D = ShortcutExtensions.Snap(Vector3.LerpUnclamped(from, endValue, t), snapping);
            });

        /// <summary>Tweens the image's alpha; its other channels stay as they are.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            ShortcutExtensions.Make<Color, Color, ColorOptions>(target, duration, () =>
            {
                float from = target.color.a;
                return t =>
                {
                    Color c = target.color;
                    c.a = Mathf.LerpUnclamped(from, endValue, t);
                    target.color = c;
                };
            });
    }
}
