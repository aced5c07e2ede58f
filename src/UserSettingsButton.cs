/*
 * Models one settings row, either an on/off toggle saved in PlayerPrefs or a plain action button.
 * Init finds the row's child controls, loads the saved state and draws it, and each tap goes
 * through Toggle, which updates visuals, saves, emits a click event and runs the enable or disable
 * action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using EltaDex.Utils;

public class UserSettingsButton {

	public string name;
	public bool isToggle;

	public string labelOnState = string.Empty;
	public string labelOffState = string.Empty;

	public Action OnEnableAction;
	public Action OnDisableAction;

	public string PrefName 
	{
		set{}
		get
		{
			// Each setting gets its own key, e.g. name "Music" is stored as Settings_Music.
			return "Settings_" + name;
		}
	}

	public Button actionButton;
	public TextMeshProUGUI label;

	public Image iconBg;
	public Image icon;

	GameObject buttonObject;

	bool isEnabled = true;

	public void Toggle()
	{
		if (isToggle) {
			isEnabled = !isEnabled;
		} else {
			// A non-toggle button is always enabled, so each tap runs OnEnableAction.
			isEnabled = true;
		}

		UpdateVisuals ();

		SavePrefs ();

		UIEvent.Emit(isEnabled ? "CLICK_ENABLE" : "CLICK_DISABLE");

		if(isEnabled) {
			OnEnableAction.Invoke();
		} else {
			OnDisableAction.Invoke ();
		}
	}

	public void UpdateVisuals()
	{
		L.SetText(label, isEnabled ? labelOnState : labelOffState);

		// Non-toggles change only the label; the icon tint applies to toggles alone.
		if (!isToggle) {
			return;
		}

		iconBg.color = isEnabled ? Color.white : Color.gray;
		icon.color = isEnabled ? Color.white : Color.gray;
	}

	public void LoadPrefs()
	{
		if (!isToggle) {
			return;
		}

		// A missing key reads as 1, so toggles start enabled.
		isEnabled = PlayerPrefs.GetInt (PrefName, 1) == 1 ? true : false;
	}

	public void SavePrefs()
	{
		if (!isToggle) {
			return;
		}

		PlayerPrefs.SetInt(PrefName, isEnabled ? 1 : 0);
	}

	public void Init(GameObject button)
	{
		buttonObject = button;

		// The child hierarchy must hold ActionButton/ActionBg with a Button and Image, a
		// Description text and an Icon under ActionBg.
		actionButton = button.transform.Find ("ActionButton/ActionBg").GetComponent<Button>();
		iconBg = button.transform.Find ("ActionButton/ActionBg").GetComponent<Image>();
		label = button.transform.Find ("Description").GetComponent<TextMeshProUGUI>();

		Transform iconTransform = iconBg.transform.Find ("Icon");
		icon = iconTransform.GetComponent<Image> ();

		icon.sprite = UISprites.Get ("Icons", "ui_settings_icon_" + name.ToLower());

		actionButton.onClick.AddListener (Toggle);

		// Loading before drawing makes the first drawn state match the saved one.
		LoadPrefs ();
		UpdateVisuals ();
	}

	public void Destroy()
	{
		actionButton.onClick.RemoveAllListeners ();

		if (buttonObject != null) {
			UnityEngine.Object.Destroy (buttonObject);
		}
	}
}
