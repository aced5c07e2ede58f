/*
 * Drives the daily quest system without a real game. After the REST API is set up for development
 * and the quest map is initialised, it fires a finished-race user event every two seconds. It logs
 * quests as they report completion, and key 1 swaps the current easy quest.
 */
using UnityEngine;
using DashLegends;
using EltaDex.Utils;

public class Test_DailyQuests : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        RestAPI.Init(DEPLOYMENT_TYPE.DEVELOPMENT);
        DailyQuestMap.Init();

        Timer.Create(2, -1).OnStep(() =>
        {
            Debug.Log("Finished a race aaaand ?");
            UserEvent.Emit("ON_FINISHED_RACE", null, string.Empty);
        }).Start();

        GameEvent.On<DailyQuestEvent>("test_quest", DailyQuestEvent.DAILY_QUEST_COMPLETED, (e) =>
        {
            // The sender is cast with as, so a sender that is not a DailyQuest gives null here.
            DailyQuest dailyQuest = e.sender as DailyQuest;

            Debug.Log("Progress: " + L.T(dailyQuest.title) + " " + dailyQuest.progress + " / " + dailyQuest.target);

            if (dailyQuest.completed)
            {
                // Only the first reward is read, so a completed quest is expected to carry at
                // least one reward.
                Debug.Log("COMPLETED QUEST: " + L.T(dailyQuest.title) + " reward : " + dailyQuest.rewards[0].reward + " " + dailyQuest.rewards[0].type);
            }
        });
    }

    public void Update()
    {
        if(Input.GetKeyDown("1"))
        {
            var quest = DailyQuestController.Skip(DailyQuestType.EASY);

            // Skip returns null when no easy quest is left to swap in.
            if (quest == null)
            {
                Debug.Log("No more easy quests!");
                return;
            }

            Debug.Log("NEW EASY QUEST: " + quest.title);
        }
    }

    private void PrintQuest(DailyQuest quest)
    {
        if (quest == null)
        {
            Debug.Log("No more quests, try tomorrow");
            return;
        }

        Debug.Log(quest.GetTitle());
        // Progress is set to the target first, so Claim runs on a quest that has reached its goal.
        quest.SetProgress(quest.target);
        quest.Claim();
    }
}
