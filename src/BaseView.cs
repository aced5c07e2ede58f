/*
 * Base for screen views and modals: it finds the view's canvas, initializes every child View once
 * on awake, and runs a fixed show and hide lifecycle for itself and those children. Show fills the
 * GUI, calls the lifecycle hooks in order and attaches an optional tutorial component found by
 * type name. Hide unsubscribes all events, runs the hide hooks and deactivates the object.
 * Raycasts are blocked while either is running, and IsTransitionActive makes a second show or hide
 * during a transition do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;
using EltaDex.Utils;

public class BaseView : View, IPointerClickHandler
{
    [System.NonSerialized]
    public bool TutorialMode = false;

    public string Name
    {
        // Strips every "View" from the type name, for example AchievementsView becomes
        // "Achievements", the name ViewManager and the tutorial lookup use.
        get { return GetType().ToString().Replace("View", string.Empty); }
    }

    public bool IsModal
    {
        get { return GetType().IsSameOrSubclassOf(typeof(ModalView)); }
        // The setter does nothing; modality comes only from the type.
        set { }
    }

    [System.NonSerialized]
    public Canvas canvas;
    [System.NonSerialized]
    public CanvasScaler canvasScalar;
    public CanvasGroup canvasGroup;
    public bool OverrideOnBackButton;

    //Doesn't hide modal. Always destroy the instance!
    //Useful for one-time use modals. Ex: Bank Upgrade confirmation.
    public bool AlwaysDestroy = false;

    [System.NonSerialized]
    public bool IsVisible = false;

    List<View> m_childViews = new List<View>();

    [System.NonSerialized]
    public bool IsTransitionActive = false;

    bool restoreResolution = false;
    public System.Action CallAtStart;

    protected override void OnViewAwake()
    {
        Transform canvasTransform = transform.Find("Container/Canvas");
        if (canvasTransform != null)
        {
            canvas = canvasTransform.GetComponent<Canvas>();
        }

        if (canvas != null)
        {
            canvasScalar = canvas.GetComponent<CanvasScaler>();
            // When the screen already equals the reference resolution, the height is bumped by one
            // so the scaler recalculates, and Start puts back the real screen size.
            if (Screen.width == canvasScalar.referenceResolution.x &&
                Screen.height == canvasScalar.referenceResolution.y)
            {
                //Force a recalc.
                Vector2 hack = new Vector2(Screen.width, Screen.height + 1);
                canvasScalar.referenceResolution = hack;
                restoreResolution = true;
            }
        }

        ViewInit();
    }

    //Init views recursively
    void ViewInit()
    {
        // Includes inactive children and this view itself, which is skipped; children get
        // OnViewInit before the view's own.
        View[] children = gameObject.GetComponentsInChildren<View>(true);

        for (int i = 0; i < children.Length; i++)
        {
            if (children[i] == this)
                continue;

            m_childViews.Add(children[i]);
            children[i].OnViewInit();
        }

        OnViewInit();
    }

    void Start()
    {
        if (restoreResolution && canvasScalar != null)
        {
            canvasScalar.referenceResolution = new Vector2(Screen.width, Screen.height);
        }

        if (CallAtStart != null)
        {
            // Runs once and is cleared, so a later Start-free path cannot run it again.
            CallAtStart();
            CallAtStart = null;
        }
    }

    public virtual void InitGUI() { }

    public virtual void OnShow(object data = null) { }

    public virtual void Show(object data) 
    {
        if (IsTransitionActive) return;

        // Shown before its Start (a second Show while it loads): Start does not show it again.
        CallAtStart = null;

        SetVisible(true);
        SetCanvasInteractable(false);

        SubscribeEvents();

        //InitGUI should come before OnShow.   
        InitGUI();
        OnShow(data);
        OnViewShow();

        if (TutorialMode)
        {
            AttachTutorial();
        }

        //Child lifecycle calls
        for (int i = 0; i < m_childViews.Count; i++)
        {
            m_childViews[i].OnViewShow();
        }

        OnViewAfterShow();

        for (int i = 0; i < m_childViews.Count; i++)
        {
            m_childViews[i].OnViewAfterShow();
        }

        AttachUIGameEvents();
        SetCanvasInteractable(true);  
    }

    public virtual void OnHide() { }

    public virtual void Hide(System.Action OnComplete = null) 
    {
        if (IsTransitionActive) return;
        IsTransitionActive = true;

        SetCanvasInteractable(false);

        //Unsubscribe all game events
        this.UnsubscribeAll();
        // Both the subscriptions and the UI game events are removed before any hide hook runs, so
        // handlers cannot fire into a view being torn down.
        DetachUIGameEvents();

        UnsubcribeEvents();

        for(int i = 0; i < m_childViews.Count; i++)
        {
            m_childViews[i].OnViewHide();
            m_childViews[i].UnsubscribeAll();
        }

        if(TutorialMode)
        {
            DetachTutorial();
        }

        OnViewHide();
        OnHide();

        IsTransitionActive = false;
        SetVisible(false);

        // Runs after the object is deactivated.
        if(OnComplete != null) OnComplete();
    }

    public override void DestroyView()
    {
        //Unsubscribe all game events
        this.UnsubscribeAll();

        for (int i = 0; i < m_childViews.Count; i++)
        {
            // Children are destroyed first, then the list and references are dropped before the
            // base teardown.
            m_childViews[i].DestroyView();
        }
        m_childViews.Clear();

        CallAtStart = null;
        canvas = null;
        canvasScalar = null;

        base.DestroyView();
    }

    public virtual void AttachUIGameEvents() { }

    public virtual void DetachUIGameEvents() { }

    public virtual void SubscribeEvents() { }

    public virtual void UnsubcribeEvents() { }

    public void AttachTutorial()
    {
        string TutName = Name + "Tutorial";

        // The tutorial is a component found by name, for example "AchievementsTutorial"; if no
        // such type exists nothing is added.
        System.Type tutType = System.Type.GetType(TutName);

        if (tutType == null) return;

        Debug.Log("Tut Type: " + tutType);

        gameObject.AddComponent(tutType);
    }

    public void DetachTutorial()
    {
        // Clearing the flag means the tutorial is attached on one show only unless TutorialMode is
        // set again.
        TutorialMode = false;

        string TutName = Name + "Tutorial";

        System.Type tutType = System.Type.GetType(TutName);

        if (tutType == null) return;

        Destroy(gameObject.GetComponent(tutType));
    }

    public void SetCanvasInteractable(bool enabled)
    {
        if (canvasGroup == null) return;
        // Only raycast blocking changes; alpha and interactable are left alone.
        canvasGroup.blocksRaycasts = enabled;
    }

    public void SetVisible(bool isVisible)
    {
        IsVisible = isVisible;
        gameObject.SetActive(isVisible);
    }

    public virtual void OnButton_Close()
    {
        ViewManager.Hide(Name);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClickAnywhere();
    }

    public virtual void OnClickAnywhere() { }
}
