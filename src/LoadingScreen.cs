using UnityEngine;
using DG.Tweening;

/// <summary>
/// Full-screen cover shown while the next screen is built, e.g. between the lobby and the race;
/// the screen that comes up hides it. It is an object of its own, not the Loading view, because
/// the Loading view hides the cover whenever it shows.
/// </summary>
public static class LoadingScreen
{
	const string PREFAB_PATH = "Prefabs/UI/LoadingScreen";
	const float FADE_TIME = 0.3f;

	static CanvasGroup cover;
	static Tweener fadeTween;

	/// <summary>
	/// fade brings the cover in from transparent; blockInput stops touches reaching the screen
	/// under it.
	/// </summary>
	public static void Show(bool fade = false, bool blockInput = false)
	{
		if (cover == null)
		{
			GameObject go = Object.Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			go.name = "LoadingScreen";
			Object.DontDestroyOnLoad(go);
			cover = go.GetComponent<CanvasGroup>();
		}

		if (fadeTween != null)
			fadeTween.Kill();

		cover.gameObject.SetActive(true);
		cover.blocksRaycasts = blockInput;
		cover.alpha = fade ? 0 : 1;
		if (fade)
			fadeTween = cover.DOFade(1, FADE_TIME);
	}

	public static void Hide()
	{
		if (cover == null)
			return;

		if (fadeTween != null)
			fadeTween.Kill();

		cover.gameObject.SetActive(false);
	}
}
