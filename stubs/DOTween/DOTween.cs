// Stand-in for DOTween: Transform.DOLocalMove moves localPosition linearly on scaled time, one
// step a frame after LateUpdate (StandIn.LateTick); a tween whose target is destroyed is dropped.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
        private static readonly List<Tweener> running = new List<Tweener>();
        private static bool subscribed;

        private readonly Transform target;
        private readonly Vector3 endValue;
        private readonly float duration;
        private Vector3 startValue;
        private float elapsed = -1f;

        internal Tweener(Transform target, Vector3 endValue, float duration)
        {
            this.target = target;
            this.endValue = endValue;
            this.duration = duration;
            if (!subscribed)
            {
                subscribed = true;
                StandIn.LateTick += Tick;
            }
            running.Add(this);
        }

        private static void Tick()
        {
            foreach (Tweener tween in running.ToArray())
            {
                if (tween.target == null || tween.Step(Time.deltaTime))
                {
                    running.Remove(tween);
                }
            }
        }

        private bool Step(float deltaTime)
        {
            if (elapsed < 0f)
            {
                startValue = target.localPosition;
                elapsed = 0f;
            }
            elapsed += deltaTime;
            // Progress is linear in elapsed time, while DOTween applies its default ease (OutQuad
            // unless its settings change it), so the stub reaches the midpoint later than the
            // library would.
            float t = duration > 0f ? System.Math.Min(elapsed / duration, 1f) : 1f;
            target.localPosition = startValue + (endValue - startValue) * t;
            if (t < 1f)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, endValue, duration);
        }
    }
}
