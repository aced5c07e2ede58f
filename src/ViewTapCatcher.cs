/*
 * Turns taps on empty screen space into OnClickAnywhere calls on the BaseView on the same object,
 * while the view is visible. The space key also counts as a tap. Touches that land on any UI
 * element are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[RequireComponent(typeof(BaseView))]
public class ViewTapCatcher : MonoBehaviour
{

    BaseView view;

    // Use this for initialization
    void Awake ()
    {
        view = GetComponent<BaseView>();
	}

    public bool IsTouchOverUI(Touch t)
    {
        // Any raycast hit at the touch position counts as UI, so only taps that hit nothing reach
        // the view.
        if (EventSystem.current == null) return false;

        PointerEventData eventDataCurrentPosition = new PointerEventData(null);
        eventDataCurrentPosition.position = t.position;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    // Update is called once per frame
    void Update ()
    {
        if (view == null) return;
        if (!view.IsVisible) return;

        // The space key triggers the same action as a tap.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            view.OnClickAnywhere();
            return;
        }

        if (Input.touchCount > 0)
        { 
            // Only the first touch is read, and only at the frame it begins, so a held touch fires
            // once.
            Touch t = Input.GetTouch(0);
            
            if (t.phase != TouchPhase.Began) return;

            if (IsTouchOverUI(t)) return;
            view.OnClickAnywhere();
            return;        
        }
    }
}
