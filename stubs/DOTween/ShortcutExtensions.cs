// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Unity's Transform, Camera, Material, RectTransform,
// CanvasGroup and UI graphics, and the shortcuts that control a target's tweens.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Func<Vector3, Vector3, Vector3> s_AddVector3 = (a, b) => a + b;
        static readonly Func<float, float, float> s_AddFloat = (a, b) => a + b;
        static readonly Func<Color, Color, Color> s_AddColor = (a, b) => a + b;
        /// <summary>Shakes are random; a fixed seed keeps runs repeatable.</summary>
        static readonly System.Random s_Random = new System.Random(1);

        static Tweener Vector3Tween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, getter, setter, endValue, duration, Vector3.LerpUnclamped, s_AddVector3);
        }

        static Tweener FloatTween(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create(target, getter, setter, endValue, duration, Mathf.LerpUnclamped, s_AddFloat);
        }

        static Tweener ColorTween(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Create(target, getter, setter, endValue, duration, Color.LerpUnclamped, s_AddColor);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        // ---------------------------------------------------------------- Transform: position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration);
        }

        /// <summary>
        /// DOMoveX, DOMoveY, DOMoveZ, DOLocalMoveX and DOLocalMoveZ take no snapping argument in
        /// this stub, and neither do DOMove or DOAnchorPosX; in DOTween each of these also takes an
        /// optional snapping argument that rounds the values to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.position.z, z => { Vector3 p = target.position; p.z = z; target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = snapping ? Mathf.Round(y) : y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localPosition.z, z => { Vector3 p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration);
        }

        /// <summary>
        /// Moves to endValue in numJumps parabolic hops of jumpPower height on the local y axis. One tweener here (a
        /// sequence in DOTween), so that the callers' relative end and yoyo loops apply to the whole jump.
        /// </summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = Vector3.zero, end = endValue;
            int jumps = Math.Max(1, numJumps);
            return new Tweener(target, duration,
                relative => { start = target.localPosition; end = relative ? start + endValue : endValue; },
                share =>
                {
                    Vector3 p = Vector3.LerpUnclamped(start, end, share);
                    float hop = share * jumps;
                    hop -= Mathf.Floor(hop);
                    p.y += jumpPower * 4f * hop * (1f - hop);
                    target.localPosition = p;
                });
        }

        /// <summary>
        /// Moves through the waypoints at an even speed, starting from the position the target has when the tween
        /// starts. The Catmull-Rom curve is sampled in resolution straight pieces per waypoint. No look-at is set by
        /// the callers, so pathMode changes nothing.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            Vector3[] waypoints = (Vector3[])path.Clone();
            var line = new List<Vector3>();
            var lengths = new List<float>();
            return new Tweener(target, duration,
                relative => CatmullRomLine(target.position, waypoints, Math.Max(1, resolution), line, lengths),
                share => target.position = PointAlong(line, lengths, share));
        }

        static void CatmullRomLine(Vector3 start, Vector3[] waypoints, int resolution, List<Vector3> line, List<float> lengths)
        {
            var points = new List<Vector3> { start };
            points.AddRange(waypoints);
            line.Clear();
            lengths.Clear();
            line.Add(start);
            lengths.Add(0f);
            int last = points.Count - 1;
            for (int i = 0; i < last; i++)
            {
                Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, last)];
                for (int s = 1; s <= resolution; s++)
                {
                    float t = (float)s / resolution, t2 = t * t, t3 = t2 * t;
                    Vector3 p = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
                    lengths.Add(lengths[lengths.Count - 1] + Vector3.Distance(line[line.Count - 1], p));
                    line.Add(p);
                }
            }
        }

        static Vector3 PointAlong(List<Vector3> line, List<float> lengths, float share)
        {
            float total = lengths[lengths.Count - 1];
            if (share <= 0f) return line[0];
            if (share >= 1f || total <= 0f) return line[line.Count - 1];
            float distance = share * total;
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < distance) i++;
            float piece = lengths[i] - lengths[i - 1];
            return piece > 0f ? Vector3.LerpUnclamped(line[i - 1], line[i], (distance - lengths[i - 1]) / piece) : line[i];
        }

        /// <summary>
        /// Shakes the local position around its start and brings it back. vibrato is the number of shakes per
        /// second; each is a random offset within strength (randomness is not modelled), smaller towards the end when
        /// fadeOut is set.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90)
        {
            // This overload has no fadeOut argument and always fades the shakes out. DOTween's
            // overload also takes snapping and fadeOut arguments, and since its fadeOut defaults
            // to true, the default behaviour is the same.
            return Shake(target, target, duration, strength, vibrato, true);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, target.transform, duration, strength, vibrato, fadeOut);
        }

        static Tweener Shake(object target, Transform transform, float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            Vector3 start = Vector3.zero;
            int count = Math.Max(1, (int)(vibrato * duration));
            var offsets = new Vector3[count + 2];
            return new Tweener(target, duration,
                relative =>
                {
                    start = transform.localPosition;
                    for (int i = 1; i <= count; i++)
                    {
                        float scale = fadeOut ? 1f - (i - 1f) / count : 1f;
                        offsets[i] = new Vector3(strength.x * RandomSigned(), strength.y * RandomSigned(), strength.z * RandomSigned()) * scale;
                    }
                },
                share =>
                {
                    float at = Mathf.Clamp01(share) * (offsets.Length - 1);
                    int i = Math.Min((int)at, offsets.Length - 2);
                    transform.localPosition = start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], at - i);
                });
        }

        static float RandomSigned() { return (float)(s_Random.NextDouble() * 2.0 - 1.0); }

        // ---------------------------------------------------------------- Transform: rotation and scale

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
                return Vector3Tween(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
            return Tweener.Create(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration,
                Quaternion.SlerpUnclamped, (a, b) => a * b);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
                return Vector3Tween(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
            return Tweener.Create(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration,
                Quaternion.SlerpUnclamped, (a, b) => a * b);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        /// <summary>
        /// Punches the scale towards start + punch and lets it swing back to the start: vibrato swings, each smaller;
        /// elasticity 1 swings as far past the start, 0 not past it.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration,
                relative => start = target.localScale,
                share =>
                {
                    if (share >= 1f) { target.localScale = start; return; }
                    float wave = Mathf.Sin(share * Math.Max(1, vibrato) * Mathf.PI);
                    if (wave < 0f) wave *= elasticity;
                    target.localScale = start + punch * (wave * (1f - share));
                });
        }

        // ---------------------------------------------------------------- RectTransform, CanvasGroup, graphics, materials

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return FloatTween(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        /// <summary>Fades the alpha of an Image, Text or RawImage.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return FloatTween(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return FloatTween(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return FloatTween(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
        }

        // ---------------------------------------------------------------- control of a target's tweens

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
        public static int DOPause(this Component target) { return DOTween.Pause(target); }
        /// <summary>Puts the target's tweens back at their start values and pauses them.</summary>
        public static int DORewind(this Component target, bool includeDelay = true) { return DOTween.Rewind(target, includeDelay); }
    }
}
