// Plain stand-in for DOTween (DG.Tweening), written for this project.
// Tweens advance on Stubs.Engine.Frame, set the interpolated value every frame, set the end value and call
// onComplete when their time is up. A tween whose target has been destroyed stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public delegate void TweenCallback();

    /// <summary>
    /// Only two eases exist in this stub; DOTween has many more, such as Linear and InOutSine.
    /// </summary>
    public enum Ease {
        OutQuad,
        OutExpo
    }

    public abstract class Tween {
        public TweenCallback onComplete;

        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;     // DOTween's default ease
        internal bool done;

        internal abstract bool TargetAlive { get; }
        internal abstract object Target { get; }
        internal abstract void Apply(float t);
    }

    public abstract class Tweener : Tween {
    }

    /// <summary>One value tween: reads the start value when made, writes through a setter each frame.</summary>
    internal sealed class ValueTweener<T> : Tweener {
        private readonly UnityEngine.Object target;
        private readonly T from;
        private readonly T to;
        private readonly Func<T, T, float, T> lerp;
        private readonly Action<T> setter;

        internal ValueTweener(UnityEngine.Object target, T from, T to, float duration, Func<T, T, float, T> lerp, Action<T> setter) {
            this.target = target;
            // The start value is taken when the tween is made. DOTween reads it when the tween
            // starts up on its first update, so a value set in between is overwritten here by the
            // older start.
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.lerp = lerp;
            this.setter = setter;
        }

        internal override bool TargetAlive {
            get {
                // A component is gone once it or its GameObject has been destroyed.
                UnityEngine.Component component = target as UnityEngine.Component;
                return target != null && (ReferenceEquals(component, null) || component.gameObject != null);
            }
        }

        internal override object Target {
            get { return target; }
        }

        internal override void Apply(float t) {
            setter(t >= 1f ? to : lerp(from, to, t));
        }
    }

    internal static class TweenRunner {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static T Add<T>(T tween) where T : Tween {
            if (!hooked) {
                Stubs.Engine.Frame += Tick;
                hooked = true;
            }
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Stops the target's running tweens without completing them; returns how many.</summary>
        internal static int Kill(object target) {
            int killed = 0;
            foreach (Tween tween in tweens) {
                if (!tween.done && ReferenceEquals(tween.Target, target)) {
                    tween.done = true;
                    killed++;
                }
            }
            return killed;
        }

        /// <summary>Drops every running tween (for Engine.Reset, which has cleared the Frame event).</summary>
        internal static void Reset() {
            tweens.Clear();
            hooked = false;
        }

        private static void Tick(float dt) {
            foreach (Tween tween in tweens.ToArray()) {
                if (tween.done) continue;
                if (!tween.TargetAlive) {
                    tween.done = true;
                    continue;
                }
                tween.elapsed += dt;
                float t = tween.duration <= 0f ? 1f : tween.elapsed / tween.duration;
                if (t >= 1f - 1e-4f) {     // frame times add up with float rounding
                    tween.done = true;
                    tween.Apply(1f);
                    if (tween.onComplete != null) {
                        try {
                            tween.onComplete();
                        } catch (Exception e) {
                            // DOTween's safe mode logs a failing callback and goes on with the other tweens.
                            Stubs.Engine.Write("Exception in tween onComplete: " + e);
                        }
                    }
                } else {
                    tween.Apply(Eased(tween.ease, t));
                }
            }
            tweens.RemoveAll(tw => tw.done);
        }

        private static float Eased(Ease ease, float t) {
            switch (ease) {
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2.0, -10.0 * t);
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }

        internal static float Lerp(float a, float b, float t) {
            return a + (b - a) * t;
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return TweenRunner.Add(new ValueTweener<Vector3>(target, target.localScale, endValue, duration,
                (a, b, t) => new Vector3(TweenRunner.Lerp(a.x, b.x, t), TweenRunner.Lerp(a.y, b.y, t), TweenRunner.Lerp(a.z, b.z, t)),
                v => target.localScale = v));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
            return TweenRunner.Add(new ValueTweener<float>(target, target.localPosition.y, endValue, duration, TweenRunner.Lerp,
                y => {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(p.x, y, p.z);
                }));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
            return TweenRunner.Add(new ValueTweener<float>(target, target.alpha, endValue, duration, TweenRunner.Lerp,
                a => target.alpha = a));
        }

        /// <summary>
        /// This stub has no complete argument. DOTween's optional complete flag can jump killed
        /// tweens to their end values, which never happens here.
        /// </summary>
        public static int DOKill(this Component target) {
            return TweenRunner.Kill(target);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration) {
            return TweenRunner.Add(new ValueTweener<Color>(target, target.color, endValue, duration,
                (a, b, t) => new Color(TweenRunner.Lerp(a.r, b.r, t), TweenRunner.Lerp(a.g, b.g, t),
                    TweenRunner.Lerp(a.b, b.b, t), TweenRunner.Lerp(a.a, b.a, t)),
                c => target.color = c));
        }
    }

    public static class TweenSettingsExtensions {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease;
            return t;
        }
    }
}
