/*
 * Scales the EventSystem drag threshold by screen DPI over 160, never lowering it; for example, 10
 * px at 320 dpi becomes 20.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragThresholdUtil : MonoBehaviour {

	// Use this for initialization
	void Start () {
        int defaultThreshold = EventSystem.current.pixelDragThreshold;
        EventSystem.current.pixelDragThreshold = Mathf.Max(defaultThreshold, (int)( defaultThreshold * Screen.dpi / 160f));
    }
}
