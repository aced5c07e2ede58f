/*
 * Adds a punch-scale animation to showing and hiding when a dialog RectTransform is set. The
 * original scale is captured on awake and restored before each show punch, and alpha is reset to 1
 * because Hide fades the canvas group to 0. Hide calls OnBeforeHide first, then delays the base
 * hide until the 0.3 second punch completes.
 */
using UnityEngine;
using DG.Tweening;

public class ModalView : BaseView
{
    public RectTransform dialogRectTransform;
    Vector3 dialogRectScale = Vector3.zero;

    public virtual void OnBeforeHide() { }

    protected override void OnViewAwake()
    {
        base.OnViewAwake();

        if (dialogRectTransform != null)
        {
            // The scale at awake becomes the reference that each Show restores.
            dialogRectScale = dialogRectTransform.localScale;
        }
    }

    public override void Show(object data)
    {
        base.Show(data);

        if (dialogRectTransform != null)
        {
            //Reset scale. Sometimes the RectTransform is shifted slightly by DoTween.
            dialogRectTransform.localScale = dialogRectScale;

            if (canvasGroup != null)
                canvasGroup.alpha = 1.0f;

            dialogRectTransform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.3f, 5, 0.2f);
        }
    }

    public override void Hide(System.Action OnComplete = null)
    {
        OnBeforeHide();

        if (dialogRectTransform != null)
        {
            if (canvasGroup != null)
                canvasGroup.DOFade(0, 0.3f);

            // The view stays active until the punch ends; only then does the base hide unsubscribe
            // and deactivate it.
            dialogRectTransform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.3f, 5, 0.2f).OnComplete(() =>
            {
                base.Hide(OnComplete);
            });
        }
        else
        {
            base.Hide(OnComplete);
        }
    }
}
