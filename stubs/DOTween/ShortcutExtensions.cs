// A small working replacement for DOTween (DG.Tweening): the DO... shortcuts the scripts call on engine objects.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Transform

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration) =>
            ToVector(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tween DOMoveX(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration);

        public static Tween DOMoveY(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);

        public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration);

        public static Tween DOLocalMoveY(this Transform t, float endValue, float duration) =>
            ToFloat(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration);

        // Fast: each angle turns the short way round to its end value.
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tween(t, duration, () =>
            {
                // The mode argument is never read, so every mode turns each angle the short way;
                // in DOTween, FastBeyond360 can turn past a full circle, and the axis-add modes
                // add the rotation to the current one.
                Vector3 from = t.eulerAngles;
                Vector3 change = new Vector3(Turn(from.x, endValue.x), Turn(from.y, endValue.y), Turn(from.z, endValue.z));
                return k => t.eulerAngles = from + change * k;
            });

        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
            ToVector(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        /// <summary>
        /// DOPlay, DOPause and DOKill return nothing here, while in DOTween they return the number
        /// of tweens they affected.
        /// </summary>
        public static void DOPlay(this Transform t) => DOTween.SetPaused(t, false);

        public static void DOPause(this Transform t) => DOTween.SetPaused(t, true);

        public static void DOKill(this Transform t) => DOTween.Kill(t);

        // Colors and fades

        public static Tween DOColor(this Material m, Color endValue, float duration) =>
            ToColor(m, () => m.color, c => m.color = c, endValue, duration);

        // The scripts pass only "_Color", the property behind Material.color.
        public static Tween DOColor(this Material m, Color endValue, string property, float duration) =>
            m.DOColor(endValue, duration);

        public static Tween DOFade(this Material m, float endValue, float duration) =>
            ToFloat(m, () => m.color.a, a => m.color = WithAlpha(m.color, a), endValue, duration);

        public static Tween DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            ToColor(r, () => r.color, c => r.color = c, endValue, duration);

        public static Tween DOFade(this SpriteRenderer r, float endValue, float duration) =>
            ToFloat(r, () => r.color.a, a => r.color = WithAlpha(r.color, a), endValue, duration);

        public static Tween DOFade(this Text text, float endValue, float duration) =>
            ToFloat(text, () => text.color.a, a => text.color = WithAlpha(text.color, a), endValue, duration);

        public static Tween DOFade(this Image image, float endValue, float duration) =>
            ToFloat(image, () => image.color.a, a => image.color = WithAlpha(image.color, a), endValue, duration);

        public static Tween DOFade(this CanvasGroup group, float endValue, float duration) =>
            ToFloat(group, () => group.alpha, a => group.alpha = a, endValue, duration);

        public static Tween DOFade(this AudioSource source, float endValue, float duration) =>
            ToFloat(source, () => source.volume, v => source.volume = v, endValue, duration);

        // Camera and Light

        public static Tween DOColor(this Camera camera, Color endValue, float duration) =>
            ToColor(camera, () => camera.backgroundColor, c => camera.backgroundColor = c, endValue, duration);

        public static Tween DOFieldOfView(this Camera camera, float endValue, float duration) =>
            ToFloat(camera, () => camera.fieldOfView, f => camera.fieldOfView = f, endValue, duration);

        public static Tween DOColor(this Light light, Color endValue, float duration) =>
            ToColor(light, () => light.color, c => light.color = c, endValue, duration);

        public static Tween DOIntensity(this Light light, float endValue, float duration) =>
            ToFloat(light, () => light.intensity, i => light.intensity = i, endValue, duration);

        // Helpers: a tween from the value read at its start to endValue.

        static Tween ToFloat(object target, Func<float> get, Action<float> set, float endValue, float duration) =>
            new Tween(target, duration, () => { float from = get(); return k => set(from + (endValue - from) * k); });

        static Tween ToVector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration) =>
            new Tween(target, duration, () => { Vector3 from = get(); return k => set(from + (endValue - from) * k); });

        static Tween ToColor(object target, Func<Color> get, Action<Color> set, Color endValue, float duration) =>
            new Tween(target, duration, () => { Color from = get(); return k => set(from + (endValue - from) * k); });

        static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }
    }
}
