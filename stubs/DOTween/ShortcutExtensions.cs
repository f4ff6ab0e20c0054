// Stand-in for the DOTween tween library (DG.Tweening): the shortcut extension methods the game
// calls on engine objects (Transform.DOMove). The tween is killed when its target is destroyed.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Tweener t = DOTween.To(() => target.position, x => target.position = x, endValue, duration);
            t._target = target;
            return t;
        }
    }
}
