/*
 * Plays the intro scene. On show it loads the character and pet, starts ambient audio and the
 * ship's entry animation, and builds a three-step dialogue flow; WaitUserInput later pauses the
 * ship and starts that flow. The first two steps each show a dialog and move on when it completes,
 * and the third resumes the ship. SkipScene and SceneCompleted both fade to black and move to Home
 * or Tutorial, and once hasSkipped is set the flow and WaitUserInput do nothing. OnViewHide
 * releases the timers, flow, listeners and event subscriptions set up on show.
 */
using UnityEngine;
using EltaDex.Utils;
using System;
using UnityEngine.UI;
using EltaDex.Pool;
using EltaDex;
using DG.Tweening;
using EltaDex.Statistics;

public class IntroSceneAnimationState : View, IGameEvent
{
    public Animator shipAnimator;
    public Animator character;
    public Animator pet;
    public Transform canvas;
    public GameObject fade;

    private Text screenLabel;
    private ControlFlow dialogue;

    public Image introFadeScreen;
    public UI_Button skipButton;
    bool hasSkipped = false;

    public override void OnViewShow()
    {
        L.Init ();
        Audio.Init ();

        introFadeScreen.DOFade(0f, 2f);
        // Set here and cleared by both exits: SkipScene clears it at once, SceneCompleted after
        // its fade.
        GameBoot.IGNORE_BACKGROUND_CHECK = true;

        skipButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = L.T("skip", "Skip");
        skipButton.onClick.AddListener(SkipScene);

        Analytics.SendActionEvent ("Onboarding", "IntroStart");

        character.gameObject.GetComponent<Inventory>().Load("dutch");
        character.gameObject.GetComponent<FaceExpression>().Load("dutch");
        character.gameObject.GetComponent<SoundSet>().Load("dutch");

        pet.gameObject.GetComponent<Inventory>().Load("wolf");
        pet.gameObject.GetComponent<SoundSet>().Load("wolf");

        // While the ActorDialog view is showing, the skip button is moved onto that view's canvas;
        // it returns to this scene's canvas when that view hides.
        this.On<UIEvent>("VIEW_SHOWING", (e) =>
            {
                if(e.viewName != "ActorDialog")
                    return;

                Canvas c = ViewManager.Get().GetView<ActorDialogView>().canvas;
                skipButton.transform.SetParent(c.transform, false);

            });

        this.On<UIEvent>("VIEW_HIDING", (e) =>
            {
                if(e.viewName != "ActorDialog")
                    return;

                skipButton.transform.SetParent(canvas, false);
            });

        dialogue = ControlFlow.Create()
        .Add((step) =>
            {
                // Returning without calling SuccessNext leaves the flow stuck at this step, which
                // ends the sequence after a skip.
                if(hasSkipped)
                    return;

                float minTime = Globals.MIN_TUTORIAL_DIALOG_TIME;
                // Passing SuccessNext as the dialog's completion makes the next step start only
                // once this dialog finishes.
                System.Action OnComplete = step.SuccessNext;
                ActorDialogView.Show("intro_landing", UISprites.Get("Tutorial", "icon_character_dutch"), "intro_landing", string.Empty, true, minTime, null, OnComplete);
                SetFace(FaceExpressionType.HAPPY);

                Audio.Play(SoundID.BUTTON_TAP);
            })
        .Add((step) =>
            {
                if(hasSkipped)
                    return;

                System.Action OnComplete = step.SuccessNext;
                ActorDialogView.Show("intro_smartass", null, "intro_smartass", string.Empty, true, Globals.MIN_TUTORIAL_DIALOG_TIME, null, OnComplete);
                SetFace(FaceExpressionType.EVIL);

                Audio.Play(SoundID.BUTTON_TAP);
            })
        .Add((step) =>
            {
                if(hasSkipped)
                    return;

                // Resumes the ship that WaitUserInput paused by setting its speed to 0.
                shipAnimator.speed = 1f;
              
                step.SuccessNext();
            });

        Audio.Play(SoundID.JUNGLE_AMB).Tag("introJungle").FadeIn(2f);
        Audio.Play(SoundID.OCEANWAVES).Tag("introOcean").FadeIn(2f);

        shipAnimator.speed = 1f;
        shipAnimator.Play ("ShipEnter", -1, 0);
    }

    public override void OnViewHide()
    {
        ActorDialogView.Hide();

        Timer.StopOwnedBy(this);

        // dialogue is created in OnViewShow, so this relies on the view having been shown first.
        dialogue.Break();
        skipButton.transform.SetParent(canvas, false);

        skipButton.onClick.RemoveAllListeners();
        this.UnsubscribeAll();
    }

    void SkipScene()
    {
        hasSkipped = true;

        ActorDialogView.Hide();

        Analytics.SendActionEvent ("Onboarding", "SkipIntro");

        // Stop action and resources
        shipAnimator.speed = 0f;
        GameBoot.IGNORE_BACKGROUND_CHECK = false;
        // Unlike SceneCompleted, all audio stops at once instead of fading out the two tagged
        // ambient loops.
        Audio.StopAll();

        introFadeScreen.DOFade(1f, 1f)
            .OnComplete(() =>
                {
                    bool isLow = DeviceInfo.IsLowProfile;
                    // The loading screen is used only on low-profile devices, and it fades in.
                    ViewManager.TransitionTo(Developer.AlwaysSkipTutorialScene() ? "Home" : "Tutorial", null, isLow, true);
                });
    }

    void SceneCompleted()
    {
        Analytics.SendActionEvent ("Onboarding", "IntroEnd");

        shipAnimator.speed = 0f;
        // The tags set when these loops started in OnViewShow are what find them here.
        Audio.GetSoundBankBySoundID("introJungle").FadeOutAndStop(2f);
        Audio.GetSoundBankBySoundID("introOcean").FadeOutAndStop(2f);

        introFadeScreen.DOFade(1f, 2f)
            .OnComplete(() =>
                {
                    GameBoot.IGNORE_BACKGROUND_CHECK = false;

                    bool isLow = DeviceInfo.IsLowProfile;
                    ViewManager.TransitionTo(Developer.AlwaysSkipTutorialScene() ? "Home" : "Tutorial", null, isLow, true);
                });
    }

    public void SetFace(FaceExpressionType face)
    {
        character.gameObject.GetComponent<FaceExpression>().SetExpression(face);
    }

    public void SetState(string state)
    {
        character.Play(state);
    }

    public void SetPetState(string state)
    {
        pet.Play(state);

        // Running the pet also emits MOUNT_PET for the pet's animator.
        if (state == "pet_run")
            AnimationActionEvent.Emit("MOUNT_PET", pet, true);
    }

    public void WaitUserInput()
    {
        // After a skip, later calls neither pause the ship nor start the dialogue.
        if (hasSkipped)
            return;

        if (shipAnimator != null)
        {
            shipAnimator.speed = 0;
        }

        if (dialogue != null)
        {
            dialogue.Start();
        }
    }
}
