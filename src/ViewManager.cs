/*
 * Keeps one static ViewManager that loads view prefabs from Resources on first use, caches them by
 * name, and shows, hides and destroys them. Show either reuses a cached view or instantiates its
 * prefab and shows it once the view starts; Hide animates the view out and may destroy it
 * afterwards. VIEW_SHOWING and VIEW_HIDING events are emitted around these calls, and the
 * back-button handler builds its own stack of view names from them. A non-modal view becomes
 * CurrentView, which TransitionTo hides before showing the next view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using EltaDex.Utils;
using EltaDex.Pool;
using EltaDex.Misc;

/// <summary>
/// The UI manager class that is responsible for handling all UI Views.
/// </summary>
public class ViewManager : MonoBehaviour, IGameEvent
{

    public static string CurrentViewName
    {
        get
        {
            // With no current view this returns the empty string.
            if (s_instance.CurrentView == null)
                return string.Empty;

            return s_instance.CurrentView.Name;
        }
    }

    [System.NonSerialized]
    public BaseView CurrentView = null;

    private static ViewManager s_instance = null;
    private Dictionary<string, BaseView> m_viewList = new Dictionary<string, BaseView>();
    private UnityEngine.EventSystems.EventSystem m_eventSystem;

    void Awake()
    {
        // Only the first ViewManager to wake becomes the instance; later ones return here without
        // finding the event system or registering back-button handlers.
        if (s_instance != null)
            return;

        s_instance = this;

        m_eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        if (m_eventSystem == null)
        {
            Debug.LogError("Missing EventSystem!");
        }

        SetupBackButtonSupport();
    }

    /// <summary>
    /// Handles stack of views to turn on and off back button listener
    /// </summary>
    private void SetupBackButtonSupport()
    {
        // Shared by the three handlers below; its last entry is the most recently shown view that
        // has not yet hidden.
        List<string> viewStack = new List<string>();

        this.On<UIEvent>("VIEW_SHOWING", (e) =>
        {
            // A view shown twice is listed twice, and each VIEW_HIDING removes only its first
            // match.
            viewStack.Add(e.viewName);
        });

        this.On<UIEvent>("VIEW_HIDING", (e) =>
        {
            if (!viewStack.Contains(e.viewName))
                return;

            viewStack.Remove(e.viewName);
        });

        this.On<UIEvent>("BACK_BUTTON", (e) =>
        {
            if (viewStack.Count == 0)
                return;

            // When Shop is the only view on the stack, back asks whether to quit instead of hiding
            // it.
            if (viewStack.Count == 1 && viewStack[0] == "Shop")
            {
                ViewManager.ShowTwoButtonDialog(L.T("quit_prompt"), L.T("button_quit", "Quit"), () => 
                    {
                        Application.Quit();
                    }, L.T("button_cancel"));
            }
            else
            {
                string viewName = viewStack[viewStack.Count - 1];

                if (Get().m_viewList.ContainsKey(viewName) && Get().m_viewList[viewName] != null)
                {
                    // Views flagged OverrideOnBackButton stay open here.
                    if (!Get().m_viewList[viewName].OverrideOnBackButton)
                        ViewManager.Hide(viewName);
                }
            }
        });
    }

    /// <summary>
    /// Enables/Disables the Unity UI event system
    /// </summary>
    public static void EnableUIEvents(bool enabled)
    {
        s_instance.m_eventSystem.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Returns the view manager instance
    /// </summary>
    public static ViewManager Get()
    {
        return s_instance;
    }

    /// <summary>
    /// Shows a view
    /// </summary>
    /// <param name="viewName">Name.</param>
    public static void Show(string viewName, object data = null, Action onComplete = null, bool loadingScreen = false)
    {
        if (loadingScreen)
        {
            LoadingScreen.Show();
            // The 0.1 s wait, owned by "ViewManager", lets the loading screen appear before the
            // view is built; onComplete and LoadingScreen.Hide run after _Show.
            Timer.Wait(0.1f).OnComplete(() =>
                {
                    _Show(viewName, data);
                    if (onComplete != null)
                        onComplete();
                    LoadingScreen.Hide(); 
                }).Owner("ViewManager").Start();
        }
        else
        {
            _Show(viewName, data);
            if (onComplete != null)
                onComplete();
        }
    }

    public static void _Show(string viewName, object data = null)
    {
        if (s_instance == null)
            return;

        if (!s_instance.m_viewList.ContainsKey(viewName))
        {
            // A view not yet cached is only instantiated here and shows later through CallAtStart,
            // so this call emits no VIEW_SHOWING and Show's onComplete runs before the view
            // appears.
            s_instance.InitAndShowView (viewName, data);
        }
        else
        {
            // A null entry is cached when the prefab had no BaseView, and it turns every later
            // call into a no-op.
            if (s_instance.m_viewList[viewName] == null)
                return;

            s_instance.m_viewList[viewName].Show(data);
            UIEvent.Emit("VIEW_SHOWING", null, ErrorCode.NONE, viewName);

            // Modal views show on top without replacing CurrentView.
            if (!s_instance.m_viewList[viewName].IsModal)
                s_instance.CurrentView = s_instance.m_viewList[viewName];
        }
    }

    /// <summary>
    /// Hides a view
    /// </summary>
    /// <param name="viewName">Name.</param>
    public static void Hide(string viewName, Action OnComplete = null)
    {
        if (s_instance == null)
            return;

        if (!s_instance.m_viewList.ContainsKey(viewName) || s_instance.m_viewList[viewName] == null)
            return;

        var view = s_instance.m_viewList[viewName];
        // CurrentView is cleared at once, before the hide animation finishes.
        if (!s_instance.m_viewList[viewName].IsModal)
            s_instance.CurrentView = null;

        view.Hide(() =>
        {
            // Destruction, OnComplete and the VIEW_HIDING event all wait until the view's hide
            // completes, and run in that order.
            if (DeviceInfo.IsLowDeviceIphone() || view.AlwaysDestroy)
                DestroyView(viewName);

            if (OnComplete != null)
                OnComplete();

            UIEvent.Emit("VIEW_HIDING", null, ErrorCode.NONE, viewName);
        });
    }

    public static void DestroyView(string viewName)
    {
        if (s_instance == null || !s_instance.m_viewList.ContainsKey(viewName) ||
            s_instance.m_viewList[viewName] == null)
            return;

        bool isModal = s_instance.m_viewList[viewName].IsModal;
        // On low-end iPhones, removing a non-modal view also frees pooled UI assets and sprites.
        if(!isModal && DeviceInfo.IsLowDeviceIphone())
        {
            AssetPool.ReleaseMemory (AssetPoolItemCategory.UI);
            UISprites.ReleaseAll ();
        }

        s_instance.m_viewList[viewName].DestroyView();
        s_instance.m_viewList.Remove(viewName);

        Resources.UnloadUnusedAssets();
    }

    public static bool IsViewVisible(string viewName)
    {
        if (s_instance == null)
            return false;

        if (!s_instance.m_viewList.ContainsKey(viewName) || s_instance.m_viewList[viewName] == null)
            return false;

        return s_instance.m_viewList[viewName].IsVisible;
    }

    /// <summary>
    /// Transition from the current active view to another view
    /// </summary>
    /// <param name="toView">The view to transition to</param>
    public static void TransitionTo(string toView, object data = null, bool loadingScreen = false, bool fadeLoadingScreen = false)
    {
        if (toView == null || toView.Length == 0)
        {
            Debug.Log("ViewManager::Empty View Name");
            return;
        }

        if (loadingScreen)
        {
            LoadingScreen.Show(fadeLoadingScreen);
            Timer.Wait(0.1f).OnComplete(() =>
            {
                _TransitionTo(toView, data);
                LoadingScreen.Hide(); 
            }).Owner("ViewManager").Start();
        }
        else
            _TransitionTo(toView, data);
    }

    public static void _TransitionTo(string toView, object data = null)
    {
        if (s_instance == null)
            return;

        // A transition requested while the current view is still animating is dropped, not queued.
        if(s_instance.m_viewList.ContainsKey(CurrentViewName) &&
            s_instance.m_viewList[CurrentViewName].IsTransitionActive)
            return;

        if(CurrentViewName == toView)
        {
            Debug.Log("View: Redundant operation");
            return;
        }
                
        // Hide the current view
        if (CurrentViewName != null)
        {
            // When nothing is current the name is empty, and Hide returns without effect because
            // no view is cached under it.
            Hide(CurrentViewName);
        }
            
        // Show the next view
        Show(toView, data);
    }

    public static void HideAllModal()
    {
        List<BaseView> viewsToHide = new List<BaseView>();

        foreach (KeyValuePair<string, BaseView> entry in s_instance.m_viewList)
        {
            if (entry.Value.IsModal && entry.Value.IsVisible)
                viewsToHide.Add(entry.Value);
        }

        // Hide from top to bottom
        for (int i = viewsToHide.Count - 1; i >= 0; i--)
        {
            // Each modal view goes through the normal Hide, so one flagged AlwaysDestroy is
            // destroyed once hidden.
            ViewManager.Hide(viewsToHide[i].Name);
        }
    }

    /// <summary>
    /// Initializes a view and shows it once it starts.
    /// </summary>
    /// <param name="name">The view to initialize</param>
    private void InitAndShowView(string name, object data)
    {
        if (m_viewList.ContainsKey(name))
            return;

        // The name must match a prefab under Resources/Prefabs/Views; a missing prefab logs an
        // error and caches nothing, so the next call tries again.
        GameObject viewPrefab = Resources.Load<GameObject>("Prefabs/Views/" + name);
        if (viewPrefab == null)
        {
            Debug.LogError("Could not load View Prefab: " + name);
            return;
        }

        var viewObj = GameObject.Instantiate(viewPrefab);
        viewObj.name = viewPrefab.name;

        m_viewList[name] = viewObj.GetComponent<BaseView>();
        // The deferred Show finds the name cached and takes the reuse branch of _Show.
        m_viewList[name].CallAtStart = (() => {
            Show(name, data);
        });
    }

    /// <summary>
    /// Gets the view.
    /// </summary>
    /// <returns>The view.</returns>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public T GetView<T>()
    {
        // The key is the type name with every "View" removed, so a type ActorDialogView with no
        // namespace looks up "ActorDialog"; a missing key returns null for reference types.
        string id = typeof(T).ToString();
        id = id.Replace("View", string.Empty);

        if (m_viewList.ContainsKey(id))
            return (T)(object)m_viewList[id];

        return default(T);
    }

    public bool IsCurrentView<T>()
    {
        if (CurrentView == null)
            return false;

        // Only an exact type match counts; an instance of a subclass of T returns false.
        if (CurrentView.GetType() == typeof(T))
            return true;

        return false;
    }

    public static void ShowErrorDialog(string errorMessage, string buttonLabel = "OK", Action action = null)
    {
        GenericDialogView.Open(errorMessage, action, buttonLabel);
    }

    public static void ShowNotificationDialog(string errorMessage, string buttonLabel = "OK", Action action = null, bool canClose = false, bool hideAfterAction = true)
    {
        GenericDialogView.Open(errorMessage, action, buttonLabel, null, string.Empty, false, canClose, hideAfterAction);
    }

    public static void ShowTwoButtonDialog(string errorMessage, string buttonLabel = "OK", Action action = null, 
                                           string button2Label = "Cancel", Action action2 = null, bool canClose = false, bool hideAfterAction = true)
    {
        // Works like the notification dialog, but also passes the second button's label and
        // action, and passes true where the one-button helpers pass false.
        GenericDialogView.Open(errorMessage, action, buttonLabel, action2, button2Label, true, canClose, hideAfterAction);
    }

    public static void CloseAnyGenericDialog()
     {
          Hide("GenericDialog");
     }
}
