/*
 * Drives one achievement card in the achievements list: title, info, progress bar with a "progress
 * / target" label, a row of star icons and a claim button. Cards are pooled and reused, so Reset
 * returns every element to its in-progress layout before the other setters fill it in.
 * SetCompleted then hides the bar, reward label and button, and SetClaim or DisableClaim decides
 * whether the button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using EltaDex.Utils;
using EltaDex.Pool;
using TMPro;

using L = EltaDex.Utils.L;

public class AchievementCardView : View
{
	public Image m_progress;
    public GameObject m_progressBar;
    public GameObject m_starBar;

    public Sprite starNormal;
    public Sprite starEmpty;
		
	protected override void OnViewAwake()
    {
        AttachAllHandlers();
    }

    /// <summary>
    /// Undoes what SetCompleted hides, so a reused card never keeps a previous achievement's
    /// completed state. Button interactability is left to SetClaim or DisableClaim.
    /// </summary>
    public void Reset()
    {
        SetLabel("Text_Title", string.Empty);
        SetLabel("Text_Info", string.Empty);

        SetLabel("Text_Progress", string.Empty);
        SetLabel("Text_Completed", string.Empty);

        GetLabel("Text_Completed").gameObject.SetActive(false);
        GetLabel("Text_RewardLabel").gameObject.SetActive(true);
        SetLabel("Text_RewardLabel", "reward".T());
        GetButton("Button_Claim").gameObject.SetActive(true);
        SetLabel("Claim_Label", "claim".T());

        m_progress.fillAmount = 0;
        m_progressBar.SetActive(true);
    }

    public void SetProgress(int progress, int target)
    {
        SetLabel("Text_Progress", progress.KFormat() + " / " + target.KFormat());
        // Float division gives the fill fraction, for example progress 250 and target 1000 give
        // 0.25.
        m_progress.fillAmount = (float)progress / (float)target;
    }

    public void DisableClaim()
    {
        GetButton("Button_Claim").interactable = false;
    }

    public void SetCompleted()
    {
        m_progressBar.SetActive(false);
        GetLabel("Text_RewardLabel").gameObject.SetActive(false);
        
        GetLabel("Text_Completed").gameObject.SetActive(true);
        SetLabel("Text_Completed", "completed".T());

        GetButton("Button_Claim").gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks every child image of the star bar, for example count 2 with three children gives two
    /// normal stars and one empty one; a count above the child count fills them all.
    /// </summary>
    public void SetStars(int count)
    {
        for (int i = 0; i < m_starBar.transform.childCount; i++)
        {
            Image star = m_starBar.transform.GetChild(i).GetComponent<Image>();
            bool enabled = i < count;

            star.sprite = enabled ? starNormal : starEmpty;
        }
    }

    public void SetClaim(System.Action action)
    {
        GetButton("Button_Claim").interactable = true;
        // Clears old listeners first, because a reused card would otherwise run every earlier
        // claim action on one tap.
        GetButton("Button_Claim").onClick.RemoveAllListeners();
        GetButton("Button_Claim").onClick.AddListener(() =>
        {
            UIEvent.Emit("SPARKLE_TAP", GetButton("Button_Claim").gameObject);
            action.Invoke();
        });
    }

    public void OnButton_Claim()
    {
        
    }

    void OnDestroy()
    {
        // Drops the listener so the captured claim action is released with the card.
        GetButton("Button_Claim").onClick.RemoveAllListeners();
    }
}
