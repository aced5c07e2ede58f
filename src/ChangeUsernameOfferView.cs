/*
 * Offers the username change dialog unprompted, reusing ChangeUsernameView with its own header and
 * offer texts. A successful save logs acceptance and hides the offer. Closing logs a denial, and
 * any hide clears UserPolicy.OfferUsernameChange.
 */
using UnityEngine;
using UnityEngine.UI;
using EltaDex.Utils;
using EltaDex.Statistics;

using TMPro;

public class ChangeUsernameOfferView : ChangeUsernameView, IGameEvent {

    public override void OnShow(object data) {
        base.OnShow(data);

        SetLabel("Text_Header"  , L.T("username_change_header_offer"));
        SetLabel("Text_Offer"   , L.T("username_change_offer"));
        SetLabel("Text_Notnow"  , L.T("username_change_notnow"));

        // The base save emits USERNAME_UPDATED only when the server update succeeds, so the offer
        // hides itself only after a real change. This handler is registered each time the offer is
        // shown.
        this.On<UIEvent>("USERNAME_UPDATED", e => {
            // Analytics
            Analytics.SendActionEvent("UsernameOfferAccepted");

            ViewManager.Hide("ChangeUsernameOffer");
        });
    }

    public override void OnHide() {
        base.OnHide();

        // Set this so that we don't have this overlay
        // every time we open the app
        DashLegends.UserPolicy.OfferUsernameChange = false;
    }

    public override void OnButton_Close() {
        // The denial is logged before the base close runs.
        Analytics.SendActionEvent("UsernameOfferDenied");
        base.OnButton_Close();
    }
}
