/*
 * Shows short on-screen messages. It takes pooled NotificationMessage objects, puts them first in
 * a grid, fades them out and returns them to the pool. The instance that last ran Awake becomes
 * the static target; Show does nothing without one, and a hiding view recycles every tracked
 * message at once.
 */
using UnityEngine;
using System.Collections.Generic;

using EltaDex.Utils;
using EltaDex.Pool;
using EltaDex;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;
using LitJson;
using EltaDex.Misc;


namespace DashLegends
{
    public class Notifications : MonoBehaviour, IGameEvent
    {
        public RectTransform grid;
        private static Notifications s_instance = null;
        private List<GameObject> notificationList = new List<GameObject>();

        private void Awake()
        {
            s_instance = this;
            // Recycles messages that are still fading when a view hides, so none carries over.
            this.On<UIEvent>("VIEW_HIDING", (UIEvent e) =>
            {
                for (int i = 0; i < notificationList.Count; i++)
                {
                    AssetPool.Recycle(notificationList[i]);
                }
                notificationList.Clear();
            });
        }

        public static Notifications Get()
        {
            return s_instance;
        }

        public static void Show(string message, float fadeTime = 4f)
        {
            if (s_instance == null)
            {
                return;
            }
            GameObject notificaiton = AssetPool.Get("NotificationMessage");
            // Resets the transform, then parents under the grid with worldPositionStays false.
            // SetAsFirstSibling puts the newest message first.
            notificaiton.transform.position = Vector3.zero;
            notificaiton.transform.rotation = Quaternion.identity;
            notificaiton.gameObject.SetActive(true);
            s_instance.notificationList.Add(notificaiton);
            RectTransform rect = notificaiton.GetComponent<RectTransform>();
            rect.SetParent(s_instance.grid, false);
            rect.SetAsFirstSibling();


                NotificationMessage text = notificaiton.GetComponent<NotificationMessage>();
                L.SetText(text.message, message);
                // Kills any tween left on the reused group, then fades to zero after a 2 s delay.
                // With the default fadeTime the message is recycled after about 6 s.
                text.group.DOKill();
                text.group.DOFade(0f, fadeTime).SetDelay(2f).OnComplete(() =>
                {
                    ClearNotification(notificaiton);
                });

        }

        public static void ClearNotification(GameObject n)
        {
            // The Contains check stops a fade that completes after VIEW_HIDING or ClearAll from
            // recycling the object again.
            if (s_instance.notificationList.Contains(n))
            {
                AssetPool.Recycle(n);
                s_instance.notificationList.Remove(n);
            }
        }

        public static void ClearAll()
        {
            for (int i = 0; i < s_instance.notificationList.Count; i++)
            {
                AssetPool.Recycle(s_instance.notificationList[i]);
            }
            s_instance.notificationList.Clear();

        }
    }
}
