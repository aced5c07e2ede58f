using UnityEngine.UI;

/// <summary>
/// The game's button: every button of a view is one, so View.GetButton can hand it out as such.
/// It adds nothing to the engine's Button.
/// </summary>
public class UI_Button : Button
{
}
