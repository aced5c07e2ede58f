/*
 * Shows in-game UI notifications: one centered message at a time, a top-speed banner, a row of
 * status-effect icons keyed by type, and a feed of player event lines. Init must run first to look
 * up the container objects by scene name, and each show method returns without effect while its
 * container is null. Views come from AssetPool and go back through Hide. Timing is driven by
 * DOTween: text fades in over 0.1s, then after a 2s delay fades out over 1s and is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using EltaDex.Utils;
using EltaDex.Pool;
using DG.Tweening.Core;
using TMPro;

public class GameNotification
{
    /// <summary>
    /// The centered notification now on screen, if any. ScreenCenter replaces it, and Hide sets it
    /// to null whatever view it is given, icons and event items included.
    /// </summary>
    private static GameObject currentView;
    public static void Init()
    {
        // Looked up again on every Init; a name with no matching object leaves the field null, and
        // the methods using it then do nothing.
        centerNotificationContainer = FindRectTransform("NotificationScreenCenter");
        effectIconContainer = FindRectTransform("NotificationEffects");
        playerEventsContainer = FindRectTransform("NotificationPlayerEvents");
        // Found once: the same race view is shown again for each race, and Find misses the banner
        // that the last race left hidden.
        if (topSpeedContainer == null) topSpeedContainer = FindRectTransform("NotificationTopSpeed");

        // The banner starts hidden until ShowTopSpeed activates it.
        if (topSpeedContainer != null) topSpeedContainer.gameObject.SetActive(false); 
    }   

    static RectTransform FindRectTransform(string name)
    {
        // GameObject.Find only returns active objects, so an inactive container yields null here.
        var gameObject = GameObject.Find(name);
        if (gameObject == null) return null;

        return gameObject.GetComponent<RectTransform>();
    }

    static RectTransform centerNotificationContainer;
    static RectTransform effectIconContainer;
    static RectTransform playerEventsContainer;

    static RectTransform topSpeedContainer;

    public const string TYPE_POISONED = "Notification_Poison";
    public const string TYPE_DISPLACED = "Notification_Displaced";
    public const string TYPE_FROZEN = "Notification_Frozen";
    public const string TYPE_STARS = "Notification_Star";
    public const string TYPE_STARS_STOLEN = "Notification_StarStolen";
    public const string TYPE_INVISIBLE = "Notification_Invisible";
    public const string TYPE_PET_STOLEN = "Notification_PetStolen";
    public const string TYPE_PET_SCARED = "Notification_PetScared";
    public const string TYPE_REFLECTED = "Notification_Reflected";
    public const string TYPE_REVENANT = "Notification_Revenant";
    public const string TYPE_SEDUCED = "Notification_Seduced";
    public const string TYPE_SPEED = "Notification_Speed";
    public const string TYPE_WARDED = "Notification_Warded";
    public const string TYPE_STUNNED = "Notification_Stunned";
    public const string TYPE_TAP_TO_BREAK_FREE = "Notification_TapToBreakFree";


    /// <summary>
    /// At most one icon per type string; entries are added by AddStatusIcon and dropped by
    /// RemoveStatusIcon and RemoveAllIcons.
    /// </summary>
    static Dictionary<string, GameObject> activeIcons = new Dictionary<string, GameObject>();

    public static void ScreenCenter(string type, string content = "")
    {
        if (centerNotificationContainer == null || string.IsNullOrEmpty(type)) return;
        
        // Killing the old text's tweens stops its pending fade-out callback, so that callback
        // cannot later run Hide on an object already recycled here.
        if (currentView != null)
        {
            currentView.GetComponent<TextMeshProUGUI>().DOKill();
            Hide(currentView);
        }
    
        var view = AssetPool.Get(type);
        view.SetActive(true);
        var viewTransform = view.GetComponent<RectTransform>();
        viewTransform.SetParent(centerNotificationContainer, false);

        currentView = view;

        var text = view.GetComponent<TextMeshProUGUI>();

        L.SetText(text, content);

        // Replays the tweens tied to this transform from the start, delays included, since a
        // pooled view may have played them before.
        DOTween.Restart(view.transform, true);

        var anim = view.GetComponent<DOTweenAnimation>();
        anim.DORestart();
        anim.DOPlay();

        // Worked timing: fully visible at 0.1s, fade-out starts at 2s, ends at 3s, then the view
        // is recycled.
        text.DOFade(1f, 0.1f).SetAutoKill(true).Play();
        text.DOFade(0f, 1f).SetDelay(2f).OnComplete(delegate ()
        {
            Hide(view);
        }).Play();
    }

    public static void ShowTopSpeed()
    {
        if (topSpeedContainer == null) return;
        
        topSpeedContainer.gameObject.SetActive(true);
        var view = topSpeedContainer.gameObject;

        var anim = view.GetComponent<DOTweenAnimation>();
        anim.DORestart();
        anim.DOPlay();

        var text = view.GetComponent<TextMeshProUGUI>();

        L.SetText(text, L.T("notification_top_speed", null));

        DOTween.Restart(view.transform, true);

        text.DOFade(1f, 0.1f).SetAutoKill(true).Play();
        text.DOFade(0f, 1f).SetDelay(2f).OnComplete(delegate ()
        {
            // The banner is a scene object, not one taken from the pool, yet it goes through the
            // same Hide, which is why Init keeps the stored reference rather than searching again.
            Hide(view);
        }).Play();
    }

    public static void AddStatusIcon(string type)
    {
        if (effectIconContainer == null || string.IsNullOrEmpty(type)) return;
        // A repeated add for the same type is ignored and no count is kept, so one
        // RemoveStatusIcon removes the icon even after two adds.
        if (activeIcons.ContainsKey(type)) return;

        var view = AssetPool.Get("StatusIcon");
        view.SetActive(true);
        
        var viewTransform = view.GetComponent<RectTransform>();
        viewTransform.SetParent(effectIconContainer, false);

        // The type string doubles as the sprite key within the "Status" category.
        view.transform.Find("Icon").GetComponent<Image>().sprite = UISprites.Get("Status", type);

        DOTween.Restart(view.transform, true);

        var anim = view.GetComponent<DOTweenAnimation>();
        anim.DORestart();
        anim.DOPlay();

        activeIcons[type] = view;
    }

    public static void RemoveStatusIcon(string type)
    {
        if (effectIconContainer == null || string.IsNullOrEmpty(type)) return;

        // An unknown type gives null and the method returns.
        GameObject view = activeIcons.ContainsKey(type) ? activeIcons[type] : null;

        if (view == null) return;

        Hide(view);
        activeIcons.Remove(type);
    }

    public static void RemoveAllIcons()
    {
        foreach (var icon in activeIcons)
        {
            Hide(icon.Value);
        }

        // Cleared after the loop, because removing entries inside the foreach would invalidate the
        // enumerator.
        activeIcons.Clear();
    }

    public static void AddPlayerKillEvent(string actor1, string actor2)
    {
        if (playerEventsContainer == null) return;

        var view = AssetPool.Get("PlayerEventNotificationItem");
        view.SetActive(true);

        var viewTransform = view.GetComponent<RectTransform>();
        viewTransform.SetParent(playerEventsContainer, false);
        // The newest item becomes the first child of the feed container.
        viewTransform.SetAsFirstSibling();

        var text = view.GetComponent<TextMeshProUGUI>();

        // TextMeshPro rich text: actor1, then sprite index 3 from the "icons" sprite asset, then
        // actor2 in red.
        L.SetText(text, actor1 + "<sprite=\"icons\" index=3>" + "<color=red>" + actor2 + "</color>");
        
        text.DOFade(1f, 0.1f).SetAutoKill(true).Play();
        // After 2s, slides left by two thirds of the screen width over 0.5s, while the fade-out
        // runs; on a 1920-pixel-wide screen that is 1280 pixels.
        viewTransform.DOAnchorPosX(viewTransform.anchoredPosition.x - Screen.width / 1.5f, .5f).SetDelay(2f).SetAutoKill(true).Play();
        text.DOFade(0f, 1f).SetDelay(2f).SetAutoKill(true).OnComplete(delegate ()
        {
            Hide(view);
        }).Play();
    }

    public static void AddPlayerEventMessage(string message)
    {
        if (playerEventsContainer == null) return;

        var view = AssetPool.Get("PlayerEventNotificationItem");
        view.SetActive(true);

        var viewTransform = view.GetComponent<RectTransform>();
        viewTransform.SetParent(playerEventsContainer, false);
        viewTransform.SetAsFirstSibling();

        var text = view.GetComponent<TextMeshProUGUI>();

        // The message is shown as given, with the same fade-in, slide and fade-out as the kill
        // event.
        L.SetText(text, message);

        text.DOFade(1f, 0.1f).SetAutoKill(true).Play();
        viewTransform.DOAnchorPosX(viewTransform.anchoredPosition.x - Screen.width / 1.5f, .5f).SetDelay(2f).SetAutoKill(true).Play();
        text.DOFade(0f, 1f).SetDelay(2f).SetAutoKill(true).OnComplete(delegate ()
        {
            Hide(view);
        }).Play();
    }

    public static void Hide(GameObject view)
    {
        // Clearing currentView here applies to every caller, not only to centered views.
        AssetPool.Recycle(view);
        currentView = null;
    }
}
