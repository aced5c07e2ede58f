/*
 * A modal for editing the username. InitGUI fills the field with the current name and clears the
 * error text. OnShow registers, once per process, a tag parser that supplies the length limits to
 * localized strings. OnButton_Save validates the input, then sends the new name through
 * RestAPI.UserUpdate. Only on success does it update and sync the local user and emit
 * USERNAME_UPDATED; on failure it shows the mapped error message.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;
using EltaDex.Misc;
using EltaDex.Statistics;

using TMPro;

public class ChangeUsernameView : ModalView {
    
    /// <summary>
    /// Lengths from 3 to 15 characters inclusive pass. The tag parser exposes these limits to
    /// localized text as min_chars and max_chars.
    /// </summary>
    public static int MIN_CHARS = 3;
    public static int MAX_CHARS = 15;

    public InputField newUsername;

    public override void InitGUI() {
        newUsername.text = DashLegends.User.Current.username;

        SetLabel("Text_ErrorMessage", string.Empty);
    }

    // Static to avoid repeat adding the parser everytime
    // the view is opened
    static bool tagParserAdded = false;
    /// <summary>
    /// Any key other than the two limits is returned unchanged.
    /// </summary>
    string AddTagParser(string key) {
        if (key == "min_chars") {
            return MIN_CHARS.ToString();
        }

        if (key == "max_chars") {
            return MAX_CHARS.ToString();
        }

        return key;
    }

    public override void OnShow(object data) {
        if (!tagParserAdded) {
            L.AddTagParser("ChangeUsername", AddTagParser);
            tagParserAdded = true;
        }

        SetLabel("Text_Header"      , L.T("username_change_header"));
        SetLabel("Text_Label"       , L.T("username_change_label"));
        SetLabel("Text_Save"        , L.T("username_change_save"));
    }

    public override void UnsubcribeEvents() {
        newUsername.onValueChanged.RemoveAllListeners();
    }

    protected bool ValidateData() {

        // The checks run in order and only the first failure's message is shown, so an unchanged
        // name is rejected before any format check.
        if (DashLegends.User.Current.username == newUsername.text) {
            SetLabel("Text_ErrorMessage", L.T("username_same"));
            return false;
        }

        if (!Helpers.IsValidUsername(newUsername.text)) {
            SetLabel("Text_ErrorMessage", L.T("username_invalid"));
            return false;
        }

        // A name used by a bot is rejected with the already-registered message.
        if (BotName.Exists(newUsername.text)) {
            SetLabel("Text_ErrorMessage", ErrorCode.USERNAME_ALREDY_REGISTERED.Message());
            return false;
        }

        // Both bounds share one message key, so a 2-character name and a 16-character name show
        // the same text.
        if (newUsername.text.Length > MAX_CHARS || newUsername.text.Length < MIN_CHARS) {
            SetLabel("Text_ErrorMessage", L.T("username_too_short"));
            return false;
        }

        return true;
    }

    public void OnButton_Save() {
        // The previous error is cleared before validating again.
        SetLabel("Text_ErrorMessage", string.Empty);

        if (!ValidateData()) {
            return;
        }

        Hashtable updateParams = new Hashtable() {
            { "username", newUsername.text }
        };

        RestAPI.UserUpdate(updateParams, (string sucess) => {
            // The local name changes only in the success callback and is then saved with
            // SyncLocal.
            DashLegends.User.Current.username = newUsername.text;
            DashLegends.User.SyncLocal();

            // Analytics
            Analytics.SendActionEvent("ChangeUsername");

            // Push username updated event
            UIEvent.Emit("USERNAME_UPDATED");
        }, (ErrorCode error) => {
            SetLabel("Text_ErrorMessage", ErrorMap.Message(error));
        });
    }

}
