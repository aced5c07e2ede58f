// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, its selection and
// drag threshold. Nothing is drawn, so there are no raycasters and ray casts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
