/*
 * Builds a language picker. On show it clears the grid and adds one pooled flag button per key
 * returned by L.GetVersions, skipping keys that have no flag sprite. Clicking a button switches
 * language, saves the choice, refreshes this view's labels and emits LANGUAGE_CHANGE. OnHide
 * strips the listeners and recycles the buttons to AssetPool.
 */
using System.Collections.Generic;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSwitchView : ModalView, IGameEvent
{
    RectTransform grid;

    public override void InitGUI()
    {
        SetLabel("Text_Header", L.T("language"));
        SetLabel("Text_More_Languages", L.T("coming_soon"));
    }

    public override void OnShow(object data)
    {
        // The grid is looked up on each show, inactive children included, and leftover children
        // are destroyed from the last index down.
        grid = GetComponentInChildren<GridLayoutGroup>(true).gameObject.transform as RectTransform;
        if (grid.childCount > 0)
        {
            for (int i = grid.childCount - 1; i >= 0; --i)
            {
                Destroy(grid.GetChild(i).gameObject);
            }
        }

        Dictionary<string, int> versions = L.GetVersions();
        foreach (var l in versions)
        {
            Addlanguage(l.Key);
        }
    }

    void Addlanguage(string id)
    {
        var sprite = UISprites.Get("Icons", id + "-flag");
        if(sprite == null)
        {
            Debug.LogError("NO FLAG FOR LANGUAGE: " + id);
            return;
        }

        var btn_go = AssetPool.Get("LanguageButton");
        btn_go.transform.Find("Mask/Flag").GetComponent<Image>().sprite = sprite;
        btn_go.transform.position = Vector3.zero;
        btn_go.transform.rotation = Quaternion.identity;
        // Parenting with worldPositionStays false lets the grid layout place the button.
        btn_go.transform.SetParent(grid, false);
        btn_go.SetActive(true);

        btn_go.GetComponent<UI_Button>().onClick.AddListener(delegate {

            L.SetLanguage(id);
            PlayerPrefs.SetString("user_langauge", id);
            InitGUI();

            ClientEvent.Emit("LANGUAGE_CHANGE", null, id, null, ErrorCode.NONE);

            Analytics.SendActionEvent("Language_" + id);
        });
    }

    public override void OnHide()
    {
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            // Listeners are removed before recycling so a pooled button does not keep this
            // language's handler when reused.
            grid.GetChild(i).GetComponent<UI_Button>().onClick.RemoveAllListeners();
            AssetPool.Recycle(grid.GetChild(i).gameObject);
        }

        this.UnsubscribeAll();
    }
}
