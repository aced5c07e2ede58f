// Stand-in for DOTween's DOTweenAnimation component (DG.Tweening): a tween set up in the inspector.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Builds its tween on Awake from the fields below, animating its own object; with no
    /// animation type the tween only runs its time. It plays at once when autoPlay is set.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { None, Move, LocalMove, LocalRotate, Scale, PunchScale, Fade }

        public AnimationType animationType;
        public float duration = 1, delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public string id = "";
        public bool autoPlay = true, autoKill;
        public Vector3 endValueV3;
        public float endValueFloat;

        [System.NonSerialized] public Tween tween;

        void Awake()
        {
            var t = transform;
            switch (animationType)
            {
                case AnimationType.Move: tween = t.DOMove(endValueV3, duration); break;
                case AnimationType.LocalMove: tween = t.DOLocalMove(endValueV3, duration); break;
                case AnimationType.LocalRotate: tween = t.DOLocalRotate(endValueV3, duration); break;
                case AnimationType.Scale: tween = t.DOScale(endValueV3, duration); break;
                case AnimationType.PunchScale: tween = t.DOPunchScale(endValueV3, duration); break;
                case AnimationType.Fade:
                    var group = GetComponent<CanvasGroup>();
                    tween = group != null ? group.DOFade(endValueFloat, duration) : GetComponent<Graphic>().DOFade(endValueFloat, duration);
                    break;
                default:
                    float time = 0;
                    tween = DOTween.To(() => time, x => time = x, duration, duration);
                    tween.target = t;
                    break;
            }
            if (animationType != AnimationType.PunchScale) tween.SetEase(easeType);
            tween.SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill);
            if (!string.IsNullOrEmpty(id)) tween.id = id;
            tween.playing = autoPlay;
        }

        void OnDestroy() { tween?.Kill(); }

        public void DORestart() { tween?.Restart(); }

        public void DOPlay() { tween?.Play(); }
    }
}
