/*
 * Shows three pooled daily quest cards and gives each card the active quest of its type. While the
 * view is shown it listens for the new-day event and marks itself as needing an update. Hiding the
 * view drops every subscription.
 */
using EltaDex.Utils;
using EltaDex.Pool;
using DashLegends;

public class DailyQuestsTableView : TableView, IGameEvent
{
    public override void OnViewShow()
    {
        base.OnViewShow();

        this.On<DailyQuestEvent>(DailyQuestEvent.DAILY_QUEST_NEW_DAY_STARTED, (e) =>
        {
            NeedsUpdate<DailyQuestsTableView>();
        });
    }

    public override void OnViewHide()
    {
        base.OnViewHide();

        this.UnsubscribeAll();
    }

    public override void OnLoadItems(object data)
    {
        UpdateItemsGUI();
    }

    public override void OnUpdateItemsGUI()
    {
        for (int i = 0; i < 3; i++)
        {
            var item = AssetPool.Get("DailyQuestCard");

            item.transform.position = UnityEngine.Vector3.zero;
            item.transform.rotation = UnityEngine.Quaternion.identity;
            item.transform.SetParent(grid, false);
            item.SetActive(true);

            AddItem(item);

            var view = item.GetComponent<DailyQuestsCardView>();
            
            // Slot i maps to quest type i + 1, so slot 0 looks for type 1. Find returns null when
            // no active quest has that type, and that null is passed on to SetQuest.
            var quest = DailyQuestController.activeQuests.Find(q => (int)q.type == i + 1);

            view.SetQuest(quest);
        }
    }
}
