using DG.Tweening;
using System;
using System.Collections.Generic;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class TabPanelView : MonoBehaviour {
	
	/// <summary>
	/// The visible, cached field
	/// </summary>
	public bool IsVisible;
	
	/// <summary>
	/// The contents of this tab panel
	/// </summary>
	private List<ITabPanelView> m_contents = new List<ITabPanelView>();
	
	/// <summary>
	/// Init me
	/// </summary>
	void Awake() {
		// The true argument includes inactive children, so tabs that start hidden still get
		// OnInitTab.
		ITabPanelView[] views = gameObject.GetComponentsInChildren<ITabPanelView>(true);
		for (int i = 0; i < views.Length; i++) {
			m_contents.Add( views[i] );
			// Index i matches because m_contents starts empty and gains one entry per view.
			m_contents[i].OnInitTab();
		}
	}
	
	/// <summary>
	/// Show panel
	/// </summary>
	public void OnShowPanel() {
		// The flag is set before the children are notified, so ShowPanel and HidePanel can use it
		// to skip repeated calls.
		IsVisible = true;
		
		for (int i = 0; i < m_contents.Count; i++) {
			m_contents[i].OnShowTab();
		}
	}
	
	/// <summary>
	/// Hide panel
	/// </summary>
    public void OnHidePanel() {
		IsVisible = false;
		
		for (int i = 0; i < m_contents.Count; i++) {
			m_contents[i].OnHideTab();
		}
	}

	/// <summary>
	/// Cleanup panel
	/// </summary>
    public void OnDestroyPanel() {
		for (int i = 0; i < m_contents.Count; i++) {
			m_contents[i].OnDestroyTab();
		}
	}

}

public class TabView : View {
	
	/// <summary>
	/// The current tab
	/// </summary>
	[NonSerialized]
	public string CurrentTab = string.Empty;
	
	/// <summary>
	/// The default tab name
	/// </summary>
	string defaultTab = string.Empty;

	public string tabSpriteNormal;
	public string tabSpriteSelected;
	
	/// <summary>
	/// Cached caregory panels for quick lookups
	/// </summary> 
	Dictionary<string, TabPanelView> tabPanels = new Dictionary<string, TabPanelView>();
	
	/// <summary>
	/// Cached button panels for quick lookups
	/// </summary>
	Dictionary<string, UI_Button> tabButtons = new Dictionary<string, UI_Button>();

	/// <summary>
	/// Init the view
	/// </summary>
	public override void OnViewInit () {
		// Buttons are mapped before panels, but both use the same lowercased suffix as the key, so
		// ShowPanel and HidePanel need a button and a panel for each name.
		InitPanelButtons();
		InitPanels();
	}
	
	/// <summary>
	/// Called when the view has shown a frame after transitioning out
	/// Good for doing deferred animations
	/// </summary>
	public override void OnViewAfterShow() {	
		//Hide all to ensure only one tab is shown
		HideAll();
		
		//Show the current tab
		ShowPanel(CurrentTab);
	}
	
	/// <summary>
	/// Called when the view has been hid
	/// </summary>
	public override void OnViewHide() {
		// Only the current tab is hidden; other panels keep their active state.
		HidePanel(CurrentTab);
	}

	/// <summary>
	/// Inits all Category Panels
	/// </summary>
	void InitPanels() {
		tabPanels.Clear();
		
		//Discover all inventory panels
		TabPanelView[] panels = GetComponentsInChildren<TabPanelView>(true);
		for (int i = 0; i < panels.Length; i++) {
			// A panel named "Tab_Coins" is stored under the key "coins".
			if (panels[i].name.Contains("Tab_")) {
				string categoryName = panels[i].name.Replace("Tab_", string.Empty).ToLower();
				tabPanels[categoryName] = panels[i];
				
				// The default is set only when the first panel found is a tab; if it is not,
				// defaultTab stays empty and ShowPanel with an empty name throws
				// KeyNotFoundException.
				if (i == 0) {
					defaultTab = categoryName; 
				}
			}
		}
		
		CurrentTab = defaultTab;
	}
	
	/// <summary>
	/// Inits all switch buttons
	/// </summary>
	void InitPanelButtons() {
		tabButtons.Clear();
		
		UI_Button[] buttons = GetComponentsInChildren<UI_Button>(true);
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons[i].name.Contains("TabButton_")) {
				string categoryName = buttons[i].name.Replace("TabButton_", string.Empty).ToLower();
				// Every button is reset to the normal sprite here; the selected sprite is applied
				// only in ShowPanel.
				tabButtons[categoryName] = buttons[i];
				
				//Replace the sprite
				Sprite buttonSprite = UISprites.Get("Shop", tabSpriteNormal);
				buttons[i].GetComponent<Image>().sprite = buttonSprite;
				
				//Reset button states
				buttons[i].onClick.RemoveAllListeners();
				buttons[i].onClick.AddListener(
					()=> {
						// categoryName is declared inside the loop, so each lambda keeps its own
						// tab name.
						SwitchPanel(categoryName);
					}
				);
			}
		}
	}

	/// <summary>
	/// Shows the panel with the specified name.
	/// This shows the panel
	/// </summary>
	void ShowPanel(string name) {
		name = name.ToLower();
		
		// The dictionary lookup throws for an unknown name, so only names with both a panel and a
		// button are valid.
		if (name == null || tabPanels[name].IsVisible) {
			return;
		}

		Sprite buttonSprite = UISprites.Get("Shop", tabSpriteSelected);
		tabButtons[name].GetComponent<Image>().sprite = buttonSprite;
		tabPanels[name].gameObject.SetActive(true);
		tabPanels[name].OnShowPanel();
		
		// CurrentTab changes only when a panel is actually shown.
		CurrentTab = name;
	}

	/// <summary>
	/// Hides the panel with the specified name.
	/// This hides the panel
	/// </summary>
	void HidePanel(string name, bool callOnHide = true) {
		name = name.ToLower();
		
		if (name == null || !tabPanels[name].IsVisible) {
			return;
		}
		
		//Reset the image sprite
		Sprite buttonSprite = UISprites.Get("Shop", tabSpriteNormal);
		tabButtons[name].GetComponent<Image>().sprite = buttonSprite;
		
		//Hide panel
		tabPanels[name].OnHidePanel();
		tabPanels[name].gameObject.SetActive(false);
	}

	/// <summary>
	/// Switchs the panel.
	/// </summary>
	public void SwitchPanel(string name) {
		if (string.IsNullOrEmpty(name)) {
			return;
		}
		
		//Same panel do nothing
		name = name.ToLower();
		// Names are lowercased before comparing, because keys and CurrentTab are stored in
		// lowercase.
		if (name == CurrentTab) { 
			return;
		}
		
		// The old tab is hidden before the new one is shown, so only one selected sprite is
		// visible.
		HidePanel(CurrentTab);
		ShowPanel(name);
	}

	/// <summary>
	/// Hides the main inventory panels
	/// </summary>
	void HideAll() {
		foreach (var kvp in tabPanels) {
			// Only the GameObjects are deactivated; IsVisible and the OnHidePanel callbacks are
			// left unchanged.
			kvp.Value.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Cleanup
	/// </summary>
	public override void OnViewDestroy () {
		//Cleanup all tab panels
		foreach (var kvp in tabPanels) {
			kvp.Value.OnDestroyPanel();
		}
	}
	
	/// <summary>
	/// Gets a tab panel by id
	/// </summary>
	public TabPanelView GetPanelView(string id) {
		// Ids must be given in lowercase to match the stored keys.
		return tabPanels[id];
	}	

}
