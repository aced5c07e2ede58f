using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EltaDex.Utils;

/// <summary>
/// One bar of the finish place chart on the user card: a caption such as "1st" and a bar filled
/// to a percentage.
/// </summary>
public class RankProgresBar : MonoBehaviour
{
	public TextMeshProUGUI caption;
	public Image fill;

	public void SetCaption(string text)
	{
		L.SetText(caption, text);
	}

	/// <summary>
	/// value is a percentage, 0 to 100.
	/// </summary>
	public void SetValue(float value)
	{
		fill.fillAmount = Mathf.Clamp01(value / 100f);
	}
}
