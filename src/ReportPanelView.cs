/*
 * Feedback form that sends the typed text through Developer.SubmitIssue, titled with a short
 * excerpt, and reports progress in Text_Status. A flag blocks new submissions until the success or
 * error callback clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportPanelView : ModalView 
{
	public Text inputPlaceholder;
	public InputField m_issueField;

	bool submissionActive;

	public override void InitGUI () 
	{
		SetLabel ("Text_Status", string.Empty);

		SetLabel ("Text_Header", EltaDex.Utils.L.T ("feedback_header"));
		SetLabel ("Text_Submit", EltaDex.Utils.L.T ("feedback_submit"));
		inputPlaceholder.text = EltaDex.Utils.L.T ("feedback_placeholder");
	}

	string Excerpt( string message ) 
	{
		// At most 65 characters are kept and "..." is always added: 100 characters give 65 plus
		// "...", and 10 characters give all 10 plus "...".
		return message.Substring (0, message.Length >= 65 ? 65 : message.Length) + "...";
	}

	public override void SubscribeEvents() 
	{
		// Any edit clears the previous status message.
		m_issueField.onValueChanged.AddListener (delegate(string param) {
			SetLabel("Text_Status", string.Empty);
		});
	}

	public override void UnsubcribeEvents() 
	{
		m_issueField.onValueChanged.RemoveAllListeners ();
	}

	public void OnButton_Submit()
	{
		if (submissionActive) 
		{
			return;
		}

		// Only null or empty text is rejected; whitespace-only text is sent.
		if (string.IsNullOrEmpty (m_issueField.text)) 
		{
			SetLabel ("Text_Status", EltaDex.Utils.L.T ("report_too_short" ));
			return;
		}

		SetLabel ("Text_Status", EltaDex.Utils.L.T ("report_sending" ));
		submissionActive = true;

		Developer.SubmitIssue("[GAME] " + Excerpt(m_issueField.text), m_issueField.text, delegate(string result) {
			// On success the field is cleared, which also clears the status through the change
			// listener before the success text is set.
			m_issueField.text = string.Empty;
			SetLabel ("Text_Status", EltaDex.Utils.L.T ("report_success" ));
			submissionActive = false;

			EltaDex.Statistics.Analytics.SendActionEvent("Feedback");
		}, delegate(EltaDex.Misc.ErrorCode error) {
			SetLabel ("Text_Status", EltaDex.Utils.L.T ("report_error" ));
			submissionActive = false;
		});
	}
}
