/*
 * Holds a notification's canvas group, text and background, and restores full opacity each time
 * the object is enabled.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

namespace DashLegends
{
    public class NotificationMessage : MonoBehaviour {
        public CanvasGroup group;
        public TextMeshProUGUI message;
        public RectTransform background;

        private void OnEnable()
        {
            group.alpha = 1;
        }
    }
}
