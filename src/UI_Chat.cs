using UnityEngine;
using EltaDex.Utils;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// In-race chat overlay. The open button appears only in friend races, and unread messages are
/// counted while the panel is closed.
/// </summary>
public class UI_Chat : View, IGameEvent
{
    public RectTransform container;
    public InputField input;
    public ScrollRect scroll;
    public Text chatField;

    private bool isOpen;
    private int unreadMessages;

    public override void OnViewShow()
    {
        chatField.text = string.Empty;
        input.text = string.Empty;
        isOpen = false;

        // The open button stays hidden until a room is joined and the race type is known.
        GetButton("Button_OpenChat").gameObject.SetActive(false);

        // These subscriptions are not removed in OnViewHide.
        this.On<LobbyEvent>("ROOM_CHAT_MESSAGE", NewMessage);
        this.On<NetworkEvent>("PHOTON_ROOM_JOINED", Photon_RoomJoined);

        container.gameObject.SetActive(false);

        input.onEndEdit.AddListener(Send);

        unreadMessages = 0;
        UpdateUnread(unreadMessages);
    }

    public override void OnViewHide()
    {
        Timer.StopOwnedBy(this);
        input.onEndEdit.RemoveAllListeners();
    }

    public void Photon_RoomJoined(NetworkEvent e)
    {
        var inFriendsMatch = NetworkManager.raceType == RaceType.FRIEND_RACE;
        GetButton("Button_OpenChat").gameObject.SetActive(inFriendsMatch);
    }

    public void NewMessage(LobbyEvent e)
    {
        if(!isOpen)
        {
            GetButton("Button_OpenChat").transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.2f, 2, 0.5f);
            
            // The unread count goes up only while the panel is closed. Opening it sets the count
            // back to zero.
            UpdateUnread(++unreadMessages);
        }
        chatField.text += (chatField.text.Length > 0? "\n" : "") + "<b><color=#8A7326FF>" + e.username + "</color></b> " + e.message;

        // The short delay lets the text layout update before scrolling, or the scroll would stop
        // short of the new line.
        Timer.Wait(0.05f).Owner(this).OnComplete(ScrollToBottom).Start();
    }

    public void ScrollToBottom()
    {
        if(scroll == null)
            return;

        scroll.verticalNormalizedPosition = 0;
    }

    public void OnButton_OpenChat()
    {
        unreadMessages = 0;
        UpdateUnread(0);

        isOpen = true;
        container.gameObject.SetActive(true);
        GetButton("Button_OpenChat").gameObject.SetActive(false);

        // The placeholder is found by name across the whole scene, not within this view.
        GameObject.Find("Text_Chat_Placeholder").GetComponent<Text>().text = L.T("type_message_here");
    }

    public void OnButton_CloseChat()
    {
        isOpen = false;
        GetButton("Button_OpenChat").gameObject.SetActive(true);
        container.gameObject.SetActive(false);
    }

    public void UpdateUnread(int value)
    {
        // A count of zero hides the badge, which is the label's parent, instead of showing "0".
        if(value == 0)
        {
            GetLabel("Text_Unread").transform.parent.gameObject.SetActive(false);
            return;
        }

        GetLabel("Text_Unread").transform.parent.gameObject.SetActive(true);
        SetLabel("Text_Unread",value.ToString());
    }

    public void Send(string text)
    {
        // onEndEdit fires on focus loss too. Empty input and calls made while the event system is
        // still changing selection are ignored.
        if(input.text.Length == 0 || EventSystem.current.alreadySelecting)
            return;

        RaceWorld.LocalCharacter.Network.SendChatMessage(input.text);
        input.text = string.Empty;


    }
}
