/*
 * Runs the promo code entry dialog. OnShow resets the labels and the input, turns typed text to
 * upper case, and wires Submit to send the code to RestAPI.ValidatePromoCode, with ProcessReward
 * and ProcessError as callbacks. A TOO_MANY_REQUESTS error event is subscribed while the dialog is
 * shown and dropped in OnHide; it puts the server's error text in the error label. ProcessReward
 * turns a JSON result array into RewardGift items and passes them with the code to the
 * PromoCodeRewards view, then hides this dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using LitJson;

using EltaDex.Misc;

using UnityEngine;
using UnityEngine.UI;

using EltaDex.Statistics;
using EltaDex.Utils;
using EltaDex.Economy;

public class PromoCodeDialogView : ModalView, IGameEvent {

    public InputField codeInput;

    public PromoCodeDialogView () : 
	base ()
	{
		
	}

    public override void OnShow(object data) {
        SetLabel("Text_Header", 					L.T("promo_code_title", "PROMO CODE"));
        SetLabel("Text_Offer", 						L.T("promo_code_info", "Enter your Promo Code to get rewards"));

        SetLabel("PromoCodeLabel", 					L.T("promo_code_label", "CODE"));
        SetLabel("Text_ErrorMessage", 				string.Empty);

        UI_Button submit = GetButton("Button_Submit");
        SetLabel("SubmitLabel", 					L.T("feedback_submit", "Submit"));

        codeInput.text = string.Empty;
        // OnShow runs on every open, so old listeners are removed first. Without this, each open
        // would add another handler and one submit would send several requests.
        codeInput.onValueChanged.RemoveAllListeners();
        codeInput.onValueChanged.AddListener((value) => {
            // Upper-cases whatever is typed, so the code that is sent and later shown is upper
            // case.
            codeInput.text = codeInput.text.ToUpper();
        });

        submit.onClick.RemoveAllListeners();
        submit.onClick.AddListener(() =>
        {
            Analytics.SendActionEvent("PromoCode_Attemps");
            RestAPI.ValidatePromoCode(codeInput.text, ProcessReward, ProcessError);
        });

        // The event message is parsed as JSON and its "error" field is shown; for example,
        // {"error":"Try later"} shows "Try later".
        this.On<ErrorEvent>("TOO_MANY_REQUESTS", (e) => {
            JsonData _data = JsonMapper.ToObject<JsonData>(e.message);
            string message = _data["error"].ToString();

            SetLabel("Text_ErrorMessage", message);
        });
    }

    public override void OnHide()
    {
        this.UnsubscribeAll();
    }

    void ProcessError(ErrorCode error) {
        Analytics.SendActionEvent("PromoCode_Error");
        SetLabel("Text_ErrorMessage", error.Message());
    }

    void ProcessReward(string result) {
        JsonData data_result = JsonMapper.ToObject<JsonData>(result);
        // data is the "result" member only when the body parses to a JSON object that has that
        // key.
        JsonData data = (data_result != null && data_result.IsObject && data_result.Keys.Contains("result")) ? data_result["result"] : null;

        if(data != null && data.IsArray) {
            List<RewardGift> rewards = new List<RewardGift>();

            for(int i=0; i < data.Count; i++) {
                RewardGift gift = new RewardGift();

                gift.ItemID = data[i]["resource"].ToString();
                // Each entry needs "resource" and "value", and value is parsed as an int; for
                // example, {"resource":"coins","value":50} gives ItemID "coins" and Amount 50.
                gift.Amount = int.Parse(data[i]["value"].ToString());
                
                rewards.Add(gift);
            }

            Hashtable ht = new Hashtable();
            ht["code"] = codeInput.text;
            ht["rewards"] = rewards;

            ViewManager.Show("PromoCodeRewards", ht);
            // The rewards view is shown first, then this dialog is hidden by its Name.
            ViewManager.Hide(Name);

            Analytics.SendActionEvent("PromoCode_Success");
        } else {
            Analytics.SendActionEvent("PromoCode_Error");
            // Reached also when "result" is missing, where data is null and the raw body is shown.
            SetLabel("Text_ErrorMessage", data != null ? data.ToString() : result);
        }
    }

}
