/*
 * Single-instance notice dialog with one or two action buttons. Open packs its arguments into a
 * Hashtable and shows the view, refusing while IsOpen is set. OnShow unpacks them into labels,
 * callbacks and button visibility, and OnHide clears IsOpen. Each action button hides the dialog
 * first when hideAfterAction is set, then runs its callback.
 */
using DashLegends;
using System.Collections;
using EltaDex.Utils;
using System;

public class GenericDialogView : ModalView {
	private Action actionCallback;
	private Action action2Callback;
	private bool hideAfterAction = false;

	public static bool IsOpen = false;
	
	public static void Open(string message, Action a, string actionLabel, Action a2 = null, string action2Label = "", bool hasAction2 = false, bool canClose = false, bool hideAfterAction = true) {
		// Until the dialog is hidden, later Open calls only log and return.
		if(IsOpen) {
			UnityEngine.Debug.Log("Trying to open a second model dialog with message: "+message);
			return;
		}

		Hashtable data = new Hashtable ();
		data ["action"] = a;
		data ["action2"] = a2;
		data ["actionLabel"] = actionLabel;
		data ["action2Label"] = action2Label;
		data ["message"] = message;
		data ["hasAction2"] = hasAction2;
		data ["canClose"] = canClose;
		data ["hideAfterAction"] = hideAfterAction;
		ViewManager.Show ("GenericDialog", data);
	}

	#region ModalView implemented members
	public override void OnShow (object data) {
		ViewManager.EnableUIEvents (true);
		IsOpen = true;
		
		
		Hashtable args = data as Hashtable;
		// Without a Hashtable, IsOpen is still set but no labels or callbacks change.
		if (args == null) return;
		
		
		
		
		actionCallback = args["action"] as Action;
		SetLabel ("Text_Action", args["actionLabel"] as string);
		
		// Unboxing needs these keys to hold bools, and Open always stores them.
		bool hasAction2 = (bool)args["hasAction2"];
		viewButtons ["Button_Action2"].gameObject.SetActive (hasAction2);
		action2Callback = args["action2"] as Action;
		SetLabel ("Text_Action2", (string)args["action2Label"]);
		
		SetLabel ("Text_Message", args ["message"] as string);
		SetLabel ("HeaderTitle", L.T("notice_title"));
		
		bool canClose = (bool)args ["canClose"];
		hideAfterAction = (bool)args["hideAfterAction"];
		viewButtons ["Button_Close"].gameObject.SetActive (canClose);
	}
	
	public override void OnHide() {
		IsOpen = false;
	}
	#endregion
	
	#region Methods
	public void OnButton_Action2() {
		
		// IsOpen is cleared and the dialog hidden before the callback runs, so the callback can
		// open another dialog.
		if(hideAfterAction) {
			IsOpen = false;
			ViewManager.Hide("GenericDialog");
		}
		
		if(this.action2Callback != null) {
			this.action2Callback.Invoke();
		}

	}
	
	public void OnButton_Action() {
		if(hideAfterAction) {
			IsOpen = false;
			ViewManager.Hide("GenericDialog");
		}

		if(this.actionCallback != null) {
			this.actionCallback.Invoke();
		}
	}

	
	#endregion
}
