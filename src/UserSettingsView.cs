using EltaDex;
using EltaDex.Utils;

/// <summary>
/// The player's settings: effects and music, each a toggle kept in PlayerPrefs ("Settings_FX",
/// "Settings_Music", read by SoundMap at boot) that mutes or unmutes its audio group at once.
/// </summary>
public class UserSettingsView : ModalView
{
	public override void OnViewInit()
	{
		AddToggle("FX", "SFX");
		AddToggle("Music", "Music");
	}

	// The prefab holds a child of the setting's name with the parts UserSettingsButton.Init finds.
	void AddToggle(string name, string audioGroup)
	{
		UserSettingsButton button = new UserSettingsButton();
		button.name = name;
		button.isToggle = true;
		button.labelOnState = L.T("settings_" + name.ToLower() + "_on");
		button.labelOffState = L.T("settings_" + name.ToLower() + "_off");
		button.OnEnableAction = () => Audio.UnMuteGroup(audioGroup);
		button.OnDisableAction = () => Audio.MuteGroup(audioGroup);
		button.Init(transform.Find(name).gameObject);
	}
}
