/*
 * Modal dialog showing an actor icon, a message and a continue prompt. The static Show packs its
 * arguments into a Hashtable that OnShow hands to LoadSettings. Callbacks run at two points:
 * onHideAction in OnBeforeHide, called by ModalView.Hide before its animation, and
 * onAfterHideAction as the hide's completion action. When a minimum display time is set, the
 * message types itself out over that time, and the continue label and tap-to-hide stay off until
 * it has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using EltaDex.Pool;
using EltaDex.Misc;
using EltaDex.Utils;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;
using L = EltaDex.Utils.L;

public class ActorDialogView : ModalView
{
    private const string tagShowContinue = "tagShowContinue";

    public Image actorIcon;
    public RectTransform tapCatcher;

    Action onHideAction;
    Action onAfterHideAction;
    float minDisplayTime;
    bool hideOnTap = true;
    DateTime shownTime = DateTime.Now;

    #region PUBLIC HELPERS
    public static void Show(string dialogID = "", Sprite actorIcon = null, string message = "", string continueMessage = "",
        bool hideOnTap = true, float minTime = 0.0f, Action onHideAction = null, Action onAfterHideAction = null)
    {

        // Keys here must match the ones LoadSettings reads; the float and bool entries are unboxed
        // directly there.
        Hashtable settings = new Hashtable();
        
        settings["dialogID"] = dialogID;
        settings["actorIcon"] = actorIcon;
        settings["message"] = message;
        settings["continueMessage"] = continueMessage;
        settings["hideOnTap"] = hideOnTap;
        settings["minDisplayTime"] = minTime;
        settings["onHideAction"] = onHideAction;
        settings["onAfterHideAction"] = onAfterHideAction;

        ViewManager.Show("ActorDialog", settings);
    }

    public static void Hide(Action OnComplete = null, bool cancelActions = false)
    {
        ActorDialogView dialog = ViewManager.Get().GetView<ActorDialogView>();
        if (dialog == null) return;

        // Cancelling clears both stored callbacks, so neither the before-hide nor the after-hide
        // action runs.
        if (cancelActions)
        {
            OnComplete = null;
            dialog.onAfterHideAction = null;
            dialog.onHideAction = null;
        }

        // With no explicit completion action, the dialog's own after-hide action is used.
        if (OnComplete == null)
            OnComplete = dialog.onAfterHideAction;

        ViewManager.Hide("ActorDialog", OnComplete);
    }
    #endregion

    public override void OnShow(object data)
    {
        // The view instance is reused, so state from the last dialog is cleared before new
        // settings load. With no settings these defaults stay and DIALOG_OPEN is not emitted.
        onHideAction = null;
        onAfterHideAction = null;
        hideOnTap = true;
        minDisplayTime = 0.0f;
        shownTime = DateTime.Now;

        Hashtable settings = data as Hashtable;
        if (settings == null)
        {
            Debug.Log("Trying to open ActorDialog without settings");
            return;
        }

        LoadSettings(settings);

        // The tap-catching area exists only for dialogs that hide on tap.
        tapCatcher.gameObject.SetActive(hideOnTap);

        // If this dialog will last for a while, animate the message appearing
        if (minDisplayTime > 0.0f)
        {
            string messageText = GetLabel("Text_Message").text;
            SetLabel("Text_Message", string.Empty);
            // The text already set by LoadSettings is taken back and retyped over exactly the
            // minimum display time.
            GetLabel("Text_Message").DOText(messageText, minDisplayTime, false, ScrambleMode.None, null);

            // If a minimum display time has been specified, don't show the hide prompt until it has elapsed
            GetLabel("Text_Continue").gameObject.SetActive(false);
            Timer.Wait(minDisplayTime, () =>
            {
                GetLabel("Text_Continue").gameObject.SetActive(true);

            }).Tag(tagShowContinue).Start();
        }

        ActorDialogEvent.Emit("DIALOG_OPEN", this);
    }

    public override void OnBeforeHide()
    {
        if (onHideAction != null)
            onHideAction();

        ActorDialogEvent.Emit("DIALOG_CLOSE", this);
    }

    public override void OnHide()
    {
        // Stops the pending reveal by tag, so a dialog hidden early does not re-enable the
        // continue label later.
        Timer.Stop(tagShowContinue);
    }

    #region VIEW METHODS
    public override void OnClickAnywhere()
    {
        // For example with minTime 2, a tap after 1.5 seconds is ignored and one after 2.1 seconds
        // hides the dialog.
        if (!hideOnTap || !MinDisplayTimeExpired())
            return;

        Hide(onAfterHideAction);
    }

    void LoadSettings(Hashtable settings)
    {
        minDisplayTime = (float)settings["minDisplayTime"];
        hideOnTap = (bool)settings["hideOnTap"];

        string message = (string)settings["message"];
        string continueMessage = (string)settings["continueMessage"];

        SetLabel("Text_Message", L.T(message));
        // An empty continue message falls back to the "tap_to_continue" key.
        SetLabel("Text_Continue", string.IsNullOrEmpty(continueMessage) ? L.T("tap_to_continue") : L.T(continueMessage));

        Sprite sprite = (Sprite)settings["actorIcon"];
        // A null icon keeps whatever sprite the image already has.
        if (sprite != null)
            actorIcon.sprite = sprite;

        onHideAction = settings["onHideAction"] as Action;
        onAfterHideAction = settings["onAfterHideAction"] as Action;
    }

    bool MinDisplayTimeExpired()
    {
        // Strictly greater, so with a minimum of 0 any tap after some elapsed time counts.
        return (DateTime.Now - shownTime).TotalSeconds > minDisplayTime;
    }
    #endregion
}
