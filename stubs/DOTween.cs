// Stand-in for DOTween (DG.Tweening): tweens that run on the engine's game time, a step a tick.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public delegate void TweenCallback();

public class Tween
{
    internal static readonly List<Tween> running = new List<Tween>();
    internal readonly object target;
    readonly float m_duration;
    float m_elapsed;
    internal float from;
    // Applies the tween at a progress from 0 to 1.
    internal Action<float> step;
    internal TweenCallback onComplete;

    // A tween of a float from its value to end, where set is given.
    internal Tween(object target, float duration, float from = 0f, Action<float> set = null, float end = 0f)
    {
        this.target = target;
        m_duration = duration;
        this.from = from;
        if (set != null)
            step = p => set(this.from * (1f - p) + end * p);
        running.Add(this);
    }

    /// <summary>
    /// Driven by Engine.Tick with the fixed 0.02 s Time.deltaTime, unlike DOTween, which advances
    /// tweens on Unity's frame updates.
    /// </summary>
    internal static void UpdateAll(float deltaTime)
    {
        foreach (Tween tween in running.ToArray())
        {
            if (!running.Contains(tween))
                continue;
            tween.m_elapsed += deltaTime;
            float progress = Math.Min(1f, tween.m_elapsed / tween.m_duration);
            tween.step?.Invoke(progress);
            if (progress == 1f && running.Remove(tween))
                tween.onComplete?.Invoke();
        }
    }
}

public static class DOVirtual
{
    public static Tween DelayedCall(float delay, TweenCallback callback) => new Tween(null, delay) { onComplete = callback };
}

public static class TweenExtensions
{
    // A null tween is left alone.
    public static void Kill(this Tween tween) => Tween.running.Remove(tween);

    public static T OnComplete<T>(this T tween, TweenCallback callback) where T : Tween
    {
        tween.onComplete = callback;
        return tween;
    }

    public static Tween From(this Tween tween, float fromValue)
    {
        tween.from = fromValue;
        return tween;
    }

    public static int DOKill(this Component target) => Tween.running.RemoveAll(t => t.target == target);

    public static Tween DOScale(this Transform transform, Vector3 end, float duration)
    {
        Vector3 start = transform.localScale;
        return new Tween(transform, duration) { step = p => transform.localScale = start * (1f - p) + end * p };
    }

    public static Tween DOValue(this Slider slider, float end, float duration) => new Tween(slider, duration, slider.value, v => slider.value = v, end);

    public static Tween DOFade(this Image image, float end, float duration) => new Tween(image, duration, image.color.a, v => image.color.a = v, end);

    public static Tween DOFillAmount(this Image image, float end, float duration) => new Tween(image, duration, image.fillAmount, v => image.fillAmount = v, end);
}
