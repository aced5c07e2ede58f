/*
 * Shows a badge naming the social service the user is logged in with, and hides it when there is
 * no SocialHub or the user is not linked. The badge is built on show and rebuilt on
 * LANGUAGE_CHANGE, which is registered at init. All subscriptions are dropped on hide.
 */
using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;

using DashLegends;

using TMPro;

public class UI_AccountLinked : View, IGameEvent {

    public GameObject background;
    public TextMeshProUGUI text;
    public Image icon;

    public override void OnViewInit() {
        // Register event handlers
        this.On<ClientEvent>("LANGUAGE_CHANGE", _ => {
            // Running OnViewShow again rebuilds the localized text for the new language.
            OnViewShow();
        });
    }

    public override void OnViewHide() {
        this.UnsubscribeAll();
    }

    public override void OnViewShow() {
        if (SocialHub.Current == null || !SocialHub.Current.IsUserLinked(User.Current)) {
            background.SetActive(false);
            return;
        }

        background.SetActive(true);

        L.SetText(text, L.T("logged_in_with") + " " + SocialHub.Current.ServiceName);

        // The icon sprite is named after the service, as "icon_service_" plus the ServiceName.
        string iconName  = "icon_service_" + SocialHub.Current.ServiceName;
        icon.sprite = UISprites.Get("Social", iconName);
    }
}
