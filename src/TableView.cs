/*
 * Base for list views backed by pooled item objects. Subclasses load data in OnLoadItems and build
 * rows in OnUpdateItemsGUI with NewItem and AddItem. The static Updated<T> and NeedsUpdate<T> emit
 * UI events tagged with a type name, and each instance only reacts when that name equals its own
 * runtime type name, so T must be the concrete subclass. The status text shows loading, no
 * results, or nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using EltaDex.Utils;
using EltaDex.Misc;
using L = EltaDex.Utils.L;
using EltaDex.Pool;

public class TableView : View, IGameEvent
{
    public RectTransform grid;
    public ScrollRect scrollView;
    public TextMeshProUGUI statusText;

    List<GameObject> items = new List<GameObject>();

    string Name = string.Empty;
    string ItemName = string.Empty;

    public virtual bool LoadOnShow
    {
        get { return true; }
    }

    public virtual string StatusText_Loading
    {
        get { return L.T("loading", "Loading.."); }
    }

    public virtual string StatusText_NoResults
    {
        get { return L.T("no_results", "No Results.."); }
    }

    public override void OnViewInit()
    {
        // The full type name is both the event filter and the base of the pool key, so the item
        // prefab must be named after the subclass plus "Item".
        Name = GetType().ToString();
        ItemName = Name + "Item";

        OnAwake();
    }

    public virtual void OnAwake()
    {

    }

    public override void OnViewShow()
    {
        // Subscriptions are made per show and removed in OnViewHide.
        this.On<UIEvent>("TABLEVIEW_NEED_UPDATE", (UIEvent e) =>
         {
             if (e.viewName != Name) return;

             LoadItems(e.additionalData);
         });

        this.On<UIEvent>("TABLEVIEW_UPDATED", (UIEvent e) =>
        {
            if (e.viewName != Name) return;

            UpdateItemsGUI();
        });

        if (LoadOnShow)
        {
            if (statusText != null) L.SetText(statusText, StatusText_Loading);
            LoadItems();
        }
        else if (statusText != null)
        {
            statusText.text = string.Empty;
        }
    }

    public override void OnViewHide()
    {
        // Items are recycled on every hide, so a table is rebuilt from scratch on each show.
        DestroyItems();
        this.UnsubscribeAll();
    }

    public void AddItem(GameObject item)
    {
        items.Add(item);
    }

    /// <summary>
    /// The item is parented to the grid but not tracked; it has to be passed to AddItem or it is
    /// neither recycled nor counted.
    /// </summary>
    public virtual GameObject NewItem()
    {
        GameObject obj = AssetPool.Get(ItemName);

        // A missing pool entry gives null, which the subclass has to handle.
        if (obj == null) return null;

        obj.transform.position = Vector3.zero;
        obj.transform.rotation = Quaternion.identity;
        obj.gameObject.SetActive(true);

        obj.transform.SetParent(grid, false);

        return obj;
    }

    public virtual void DestroyItem(GameObject item)
    {
        AssetPool.Recycle(item);
    }

    public  void DestroyItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            DestroyItem(items[i]);
        }

        items.Clear();
    }

    public void LoadItems(object data = null)
    {
        if (statusText != null) statusText.text = StatusText_Loading;
        OnLoadItems(data);
    }

    public virtual void OnLoadItems(object data)
    {

    }

    public void UpdateItemsGUI()
    {
        // Recycles all current items first, then the subclass rebuilds, and the no-results text
        // appears when nothing was added.
        DestroyItems();

        OnUpdateItemsGUI();

        if (statusText != null)
            statusText.text = (items.Count == 0 ? StatusText_NoResults : string.Empty);
    }

    public virtual void OnUpdateItemsGUI()
    {

    }

    public static void Updated<T>()
    {
        string Name = typeof(T).ToString();
        // Subscribers compare the type name carried here with their own, so only tables of exactly
        // type T refresh.
        UIEvent.Emit("TABLEVIEW_UPDATED", null, ErrorCode.NONE, Name);
    }

    public static void NeedsUpdate<T>(object data = null)
    {
        string Name = typeof(T).ToString();
        UIEvent.Emit("TABLEVIEW_NEED_UPDATE", null, ErrorCode.NONE, Name, data);
    }
}
