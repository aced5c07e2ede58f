/*
 * Holds one chat message parsed from JSON and tracks whether it has been read. MarkRead flips read
 * once and queues the id through MarkMessageRead. That method collects ids in a static list and
 * starts a tagged 0.3 s timer. When the timer ends, the collected ids go to the server in one
 * call, so ids marked within that window share a single request.
 */
using System.Collections.Generic;
using System.Linq;
using EltaDex.Utils;
using LitJson;

public class ChatMessageModel : IGameEvent {
    private static TimerTask aggregationTimer;
    private static List<string> aggregatedIDs = new List<string>();

    public string fromName;
    public string from;
    public string to;

    public string message;
    public string id;

    public bool read;
    public bool userWasNotified;

    public static ChatMessageModel FromJson(JsonData data) {
        // Six keys are read from the JSON: _id, message, from, fromName, read and to.
        return new ChatMessageModel {
            id = data["_id"].ToString(),
            message = data["message"].ToString(),
            from = data["from"].ToString(),
            fromName = data["fromName"].ToString(),
            read = data["read"].GetBoolean(),
            to = data["to"].ToString()
        };
    }

    public ChatMessageModel MarkRead() {
        // An already-read message returns at once, so this path never queues its id again.
        if (read) {
            return this;
        }

        read = true;
        userWasNotified = true;

        MarkMessageRead(id);

        return this;
    }

    public string GetMessageExcerpt() {
        if (message.Length > 100) {
            // A message over 100 characters becomes its first 99 characters plus "...", 102 in
            // all; one of exactly 100 is returned whole.
            return message.Substring(0, 99) + "...";
        }
        return message;
    }

    public string GetAuthor() {
        if (from == DashLegends.User.Current.id) {
            return DashLegends.User.Current.username;
        }

        return fromName;
    }

    public static void MarkMessageRead(string id) {
        aggregatedIDs.Add(id);

        // While a timer tagged message_aggregator is running, the new id just joins the pending
        // batch.
        if (Timer.FindByTag("message_aggregator").Running) {
            return;
        }

        Timer.Wait(0.3f)
            .Tag("message_aggregator")
            .OnComplete(() => {
                RestAPI.MarkChatMessageRead(aggregatedIDs);
                // The list is cleared after the request call, so the next id starts a new batch.
                aggregatedIDs.Clear();
            })
            .Start();
    }
}
