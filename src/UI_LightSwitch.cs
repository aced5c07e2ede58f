/*
 * While enabled, loops the Image's alpha between 1 and 0.2 in two-second yoyo fades, killed on
 * disable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_LightSwitch : MonoBehaviour {


	Tweener lightTween;
	void OnEnable() {
		GetComponent<Image>().color = Color.white;
		lightTween = GetComponent<Image>().DOFade(0.2f, 2.0f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
	}

	void OnDisable() {
		lightTween.Kill(false);
	}

}
