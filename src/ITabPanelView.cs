/// <summary>
/// Content of a tab panel; TabPanelView tells it when the tab is set up, shown, hidden and
/// cleaned up.
/// </summary>
public interface ITabPanelView
{
	void OnInitTab();
	void OnShowTab();
	void OnHideTab();
	void OnDestroyTab();
}
