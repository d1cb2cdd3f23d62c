// Stand-in for DOTween: DOMove and DOScale move and scale a transform over the given seconds as frames pass.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOMove(this Transform t, Vector3 to, float duration) => Engine.Start(t, Tween(t.position, to, duration, v => t.position = v));
        public static void DOScale(this Transform t, Vector3 to, float duration) => Engine.Start(t, Tween(t.localScale, to, duration, v => t.localScale = v));

        static IEnumerator Tween(Vector3 from, Vector3 to, float duration, Action<Vector3> set)
        {
            for (float elapsed = 0f; elapsed < duration;)
            {
                yield return null;
                elapsed += Time.deltaTime;
                set(Vector3.Lerp(from, to, elapsed / duration));
            }
        }
    }
}
