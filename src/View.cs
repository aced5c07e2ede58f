/*
 * Base class for UI views. On Awake it caches the rect's anchored position, indexes child buttons
 * and TextMeshPro labels by GameObject name, wires public methods whose names contain "OnButton"
 * to matching buttons through reflection, and then calls the OnViewAwake hook. Subclasses override
 * the empty lifecycle hooks and use GetLabel, SetLabel and GetButton to reach children by name.
 * DestroyView detaches listeners, clears the tables and destroys the GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EltaDex.Pool;
using L = EltaDex.Utils.L;
using EltaDex.Utils;
using System;
using System.Reflection;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

public class View : MonoBehaviour, IGameEvent
{
    public Dictionary<string, Button> viewButtons = new Dictionary<string, Button>();
    public Dictionary<string, TextMeshProUGUI> textLabels = new Dictionary<string, TextMeshProUGUI>();

    protected Tweener animationTweener;
    protected RectTransform m_rectTransform;
    protected Vector2 m_anchorPosition;

    void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        if (m_rectTransform != null)
        {
            m_anchorPosition = m_rectTransform.anchoredPosition;
        }
        // The tables are filled before OnViewAwake, so subclass setup can already look up buttons
        // and labels.
        AttachButtonsClickHandlers ();
        FindAllTextLabels ();
        OnViewAwake ();
    }

    protected virtual void OnViewAwake()
    {

    }

    public virtual void OnViewInit()
    {

    }

    public virtual void OnViewShow()
    {
        
    }

    public virtual void OnViewAfterShow()
    {

    }

    public virtual void OnViewHide()
    {
        
    }

    public virtual void OnViewDestroy()
    {

    }

    /// <summary>
    /// Adds listeners again on every call; call DetachAllHandlers first or each click invokes its
    /// handler once per attach.
    /// </summary>
    public void AttachAllHandlers()
    {
        AttachButtonsClickHandlers ();
        FindAllTextLabels ();
    }

    public void DetachAllHandlers()
    {
        DetachAllButtons ();
    }

    public void AttachButtonsClickHandlers()
    {
        Type type = this.GetType ();

        // Fill up the button table
        Button[] buttons = GetComponentsInChildren<Button> (true);
        for (int j = 0; j < buttons.Length; j++) 
        {
            // Buttons that share a name overwrite each other, so the last one found keeps the
            // entry.
            viewButtons[buttons[j].name] = buttons[j];
        }

        // Hookup implemented click handlers
        MethodInfo[] methods = type.GetMethods(BindingFlags.Public|BindingFlags.Instance);
        for (int i = 0; i < methods.Length; i++) 
        {
            // A method named OnButtonClose is wired to a child button named ButtonClose; it must
            // take no parameters, because it is invoked with none.
            if(methods[i].Name.Contains("OnButton"))
            {
                FindAndAttachButton(methods[i].Name.Replace("OnButton", "Button"), methods[i]);
            }
        }
    }

    public void FindAllTextLabels()
    {
        TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int j = 0; j < texts.Length; j++) 
        {
            textLabels[texts[j].name] = texts[j];
        }
    }

    public void FindAndAttachButton(string name, MethodInfo method)
    {
        Button button = null;
        viewButtons.TryGetValue(name, out button);

        if(button == null)
            return;          

        button.onClick.AddListener(()=>
            {
                method.Invoke (this, null);
            });
    }

    public void DetachAllButtons ()
    {
        foreach (KeyValuePair<string, Button> button in viewButtons) 
        {
            // RemoveAllListeners clears every listener added at runtime, not only those wired by
            // reflection.
            viewButtons [button.Key].onClick.RemoveAllListeners ();
        }
    }

    public TextMeshProUGUI GetLabel(string id)
    {
        TextMeshProUGUI lbl = null;
        if (textLabels.TryGetValue (id, out lbl)) 
            return lbl;

        Debug.Log ("Could not find label: " + id);
        return null;
    }

    public void SetLabel(string id, string value)
    {
        TextMeshProUGUI lbl = GetLabel (id);

        if (lbl == null)
            return;

        L.SetText (lbl, value);
    }

    public UI_Button GetButton(string id)
    {
        Button btn = null;
        if (viewButtons.TryGetValue (id, out btn)) 
            return (UI_Button)btn;

        Debug.Log ("Could not find button: " + id);
        return null;
    }

    public void InitAnimation(UITransitionDirection direction, float time = 1f)
    {
        if (m_rectTransform == null)
            return;

        // Resets to the position cached in Awake before building a new tween, so repeated calls
        // never start from a half-moved state.
        m_rectTransform.anchoredPosition = m_anchorPosition;

        if(animationTweener != null)
            animationTweener.Kill ();

        animationTweener = UIHelpers.CreateHideAnchoredTween (m_rectTransform, direction, time);
    }

    public virtual void DestroyView()
    {
        // Detaching comes before the tables are cleared because it walks viewButtons;
        // OnViewDestroy then runs with empty tables.
        DetachAllHandlers ();
        textLabels.Clear ();
        viewButtons.Clear ();
        animationTweener = null;
        m_rectTransform = null;

        OnViewDestroy ();

        Destroy (this.gameObject);
    }
}
