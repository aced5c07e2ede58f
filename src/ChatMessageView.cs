/*
 * Renders one chat row: author, message text and an avatar chosen by sender, with the row height
 * fitted to the message text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageView : MonoBehaviour {
    public TextMeshProUGUI author;
    public TextMeshProUGUI message;

    public Image avatar;

    private LayoutElement layout;

    public void SetAuthor(string name) {
        author.text = name;
    }

    public void SetMessage(string content) {
        message.text = content;

        // The LayoutElement is looked up on the first SetMessage and cached.
        if (layout == null) {
            layout = gameObject.GetComponent<LayoutElement>();
        }

        // The row height is the text's preferred height plus 50; for example, text 120 high gives
        // a 170 row.
        layout.preferredHeight = message.preferredHeight + 50;
    }

    public void SetAvatar(Sprite sprite) {
        avatar.sprite = sprite;
    }

    public void SetAvatar(ChatMessageModel model) {

        // Any sender other than "support_agent" gets the current user's character icon on a blue
        // background. Support gets the league icon on purple, with its own position and size.
        if (model.from != "support_agent") {
            SetAvatar(UISprites.Get("Character", "icon_character_" + DashLegends.User.Current.inventory));
            avatar.rectTransform.anchoredPosition = new Vector2(97f, -109f);
            avatar.rectTransform.sizeDelta = new Vector2(196f, 196f);
            GetComponent<Image>().sprite = UISprites.Get("Icons", "ui_chars_bg_blue");
        } else {
            SetAvatar(UISprites.Get("Icons", "icon_league_title8"));
            avatar.rectTransform.anchoredPosition = new Vector2(100f, -89f);
            avatar.rectTransform.sizeDelta = new Vector2(157f, 159f);
            GetComponent<Image>().sprite = UISprites.Get("Icons", "ui_chars_bg_purple");
        }
    }
}
