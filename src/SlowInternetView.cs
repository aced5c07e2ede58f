/*
 * A modal that shows slow-connection text at full opacity, fades it out over the second half of
 * six seconds, and then hides itself by name.
 */
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Misc;
using EltaDex.Utils;
using EltaDex.Statistics;
using DG.Tweening;

public class SlowInternetView : ModalView
{
    public override void OnShow(object data = null)
    {
        canvasGroup.alpha = 1.0f;
        StartCoroutine(HideAfterTime(6.0f));

        SetLabel("Title", L.T("slow_internet_title"));
        SetLabel("Body", L.T("slow_internet_body"));
    }

    System.Collections.IEnumerator HideAfterTime(float time)
    {
        // With a time of 6 seconds, the fade waits 3 seconds and then lasts 3.
        canvasGroup.DOFade(0.0f, time / 2).SetDelay(time / 2);

        yield return new WaitForSeconds(time);
        ViewManager.Hide("SlowInternet");
    }
}
