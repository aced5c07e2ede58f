/*
 * Shared base for friend list rows. It fills the username, level and character icon widgets, and
 * it holds the user id that subclasses send with their friendship and invite requests.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class BaseFriendTableViewItem : MonoBehaviour
{
    public TextMeshProUGUI usernameText;
    public TextMeshProUGUI levelText;
    public Image inventoryIcon;
    public RectTransform inventoryContainer;
    protected string userId = string.Empty;

    public void SetInventory(string inventory)
    {
        // The sprite is looked up by name in the Character set, with the inventory string appended
        // to the icon prefix.
        inventoryIcon.sprite = UISprites.Get("Character", "icon_character_" + inventory);
    }

    public void SetLevel(int level)
    {
        if (levelText == null)
            return;

        levelText.text = level + "";
    }

    public void SetUsername(string username)
    {
        if (usernameText == null)
            return;

        usernameText.text = username;
    }

    public void SetUserId(string id)
    {
        userId = id;
    }
}
