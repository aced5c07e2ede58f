/*
 * Stops and disables the parent ScrollRect while a pointer is held on this element, so pressing a
 * button inside a list does not drag it. Releasing the pointer re-enables the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
    public class ButtonInsideScrollList : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
    {
        private ScrollRect scrollRect;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (scrollRect != null)
            {
                scrollRect.StopMovement();
                scrollRect.enabled = false;
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (scrollRect != null && scrollRect.enabled==false)
            {
                scrollRect.enabled = true;
            }
        }

        void Start()
        {
            // This is null when no ancestor has a ScrollRect, and both handlers then do nothing.
            scrollRect = this.GetComponentInParent<ScrollRect>();
        }
    }
}
