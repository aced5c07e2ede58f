/*
 * Highlights one UI control at a time by lifting it above a pooled transparent overlay in the same
 * parent and pointing at it with a pooled arrow. SetFocus clears any previous focus, saves the
 * control's sibling index, moves the overlay and then the control to the end so the control sits
 * above the overlay, and listens for the control's click. RemoveFocus recycles both pooled objects
 * and restores the saved index. All state is static, so only one focus exists at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using EltaDex.Utils;
using EltaDex.Pool;

public class FocusControl : MonoBehaviour 
{
    /// <summary>
    /// Sibling index the focused control had before it was moved to the end; RemoveFocus puts it
    /// back there.
    /// </summary>
    static int originalIdx = 0;

    static GameObject focusedControl;
    static RectTransform focusedRect;
    static GameObject overlay;

    static FocusControl instance;
    static GameObject arrow;
    static Vector2 ARROW_MARGIN = new Vector2(1.2f, 1.2f);

    public static bool IsFocusedRightNow(RectTransform rect)
    {
        return rect == focusedRect;
    }

    public static void SetFocus(GameObject control)
    {
        if (instance == null)
        {
            MonoProxy.Create(ref instance);
        }

        // Unsubscribes while focusedRect still points at the old control, because RemoveFocus sets
        // it to null.
        if (focusedRect != null)
            GameEvent.UnsubscribeAll(focusedRect);
        RemoveFocus();

        focusedRect = control.GetComponent<RectTransform>();
        originalIdx = focusedRect.GetSiblingIndex();

        overlay = AssetPool.Get(R.TransparentOverlay);
        overlay.SetActive(true);
        overlay.GetComponent<RectTransform>().SetParent(focusedRect.parent.transform, false);
        overlay.GetComponent<RectTransform>().SetAsLastSibling();

        focusedRect.SetAsLastSibling();

        focusedControl = control;
        arrow = AssetPool.Get("PointArrow");
        arrow.SetActive(true);
        arrow.transform.SetParent(focusedRect.parent, false);
        arrow.GetComponent<RectTransform>().anchorMin = focusedRect.anchorMin;
        arrow.GetComponent<RectTransform>().anchorMax = focusedRect.anchorMax;

        // The arrow sits half the control's height times 1.2 above its anchored position; a
        // control 100 high at (0, 0) puts the arrow at (0, 60).
        Vector2 offset = new Vector2(0f, focusedRect.rect.height / 2f);
        offset.y *= ARROW_MARGIN.y;

        arrow.GetComponent<RectTransform>().anchoredPosition = focusedRect.anchoredPosition + offset;

        GameEvent.On<UIEvent>(focusedRect, "UI_CONTROL_CLICKED", (e)=> {
            // Only a click sent by the focused control itself clears the focus.
            if ((RectTransform)e.sender != focusedRect)
                return;
                
            RemoveFocus();
            GameEvent.UnsubscribeAll(focusedRect);
        });
    }

    public static void RemoveFocus()
    {
        // Does nothing when no control is focused, so SetFocus can call it every time.
        if (focusedControl == null)
            return;

        // Stops the arrow's tweens without jumping them to their end state, before the arrow goes
        // back to the pool.
        DOTween.Kill(arrow, false);

        AssetPool.Recycle(overlay);
        AssetPool.Recycle(arrow);

        focusedControl.GetComponent<RectTransform>().SetSiblingIndex(originalIdx);
        focusedControl = null;
        focusedRect = null;
    }
}
