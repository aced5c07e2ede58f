/*
 * Shows the unlock modal for the progress checkpoint at the user's current level. OnShow looks up
 * the checkpoint and shows its title and icon on both sides. It sets RaceWorld to single player
 * with the checkpoint's theme, animates the name label, replays the "levelup" tweens and emits
 * USER_PROGRESS_SETTING with the theme. Taps are ignored until the name animation ends, and the
 * next tap closes the view and emits PROGRESS_NOTIF_HIDDEN.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using DashLegends;

using DG.Tweening;
using EltaDex.Pool;
using EltaDex.Utils;
using TMPro;

public class ProgressSettingView : ModalView
{
    public Image leftIcon;
    public Image rightIcon;

    bool animationOver;

    public ProgressSettingView() :
        base()
    {

    }

    public override void OnShow (object data)
    {
        animationOver = false;
        GetLabel("Text_Tap").gameObject.SetActive(false);
        SetLabel("Text_Tap", 				L.T("tap_to_continue", "Tap to continue"));

        ProgressCheckpointsData currentGiftData = GameBalance.GetProgressDataByLevel((int)User.Current.level);

        // With no checkpoint for this level nothing is animated, so animationOver is set here to
        // let the next tap close the view. The tap prompt stays hidden.
        if (currentGiftData == null) {
            animationOver = true;

            return;
        }

        SetLabel ("Text_Title", 			L.T ("progress_unlocked", "Unlocked"));
        // The checkpoint title is used as the localisation key, with no fallback text.
        SetLabel ("Text_Name", 				L.T (currentGiftData.title, null));

        RaceWorld.ForceSinglePlayer = true;
        RaceWorld.overwriteTheme = currentGiftData.theme;

        leftIcon.sprite = UISprites.Get ("Progress", "progress_" + currentGiftData.iconName);
        rightIcon.sprite = UISprites.Get ("Progress", "progress_" + currentGiftData.iconName);

        GetLabel ("Text_Name").alpha = 0;
        GetLabel ("Text_Name").transform.localScale = new Vector3 (3, 3, 3);
        GetLabel ("Text_Name").DOFade (1f, 0.6f);
        GetLabel ("Text_Name").transform.DOScale (new Vector3 (1, 1, 1), 0.6f).OnComplete (() => {
            animationOver = true;
            GetLabel("Text_Tap").gameObject.SetActive(true);
        });
        
        // Restart then Play runs the tweens tagged "levelup" again from their start.
        DOTween.Restart("levelup");
        DOTween.Play("levelup");

        UIEvent.Emit("USER_PROGRESS_SETTING", currentGiftData.theme);
    }

    public override void OnHide ()
    {
    }

    public override void OnClickAnywhere ()
    {
        if (!animationOver) {
            return;
        }

        OnButton_Close ();

        RaceEvent.Emit ("PROGRESS_NOTIF_HIDDEN");
    }
}
