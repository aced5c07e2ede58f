/*
 * Turns a ScrollRect's content into a snapping carousel of character icons for one store category.
 * Init, run from Awake, fills the content with one pooled icon per item named by item id. It then
 * collects each child LayoutElement's RectTransform and Button into parallel lists. Selection goes
 * through SnapTo, which sets a target offset for Update to ease toward, enlarges the chosen icon
 * and emits ITEM_SELECTED carrying ItemsCategory and ItemsView. A drag stops the easing; on
 * release a quick flick steps one element, and a slower drag snaps to the icon nearest the view's
 * center. OnDestroyTab releases listeners and icons, so Init must run again before reuse.
 */
using System.Collections.Generic;
using EltaDex;
using EltaDex.Utils;
using EltaDex.Pool;
using EltaDex.Economy;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopItemCarrousel : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Used only in the vertical clamp of OnEndDrag, where it is added to each element's height.
    /// </summary>
    public float horizontalSpace = 50.0f;
    public bool IsHorizontal = true;

    public string ItemsView = string.Empty;
    public string ItemsCategory = string.Empty;

    public Button prevButton;
    public Button nextButton;

    /// <summary>
    /// elements and elementsButtons are filled together and share indices; icons holds the spawned
    /// objects so they can be destroyed later.
    /// </summary>
    List<RectTransform> elements = new List<RectTransform>();
    List<Button> elementsButtons = new List<Button>();
    List<GameObject> icons = new List<GameObject>();

    ScrollRect scrollRect;
    RectTransform content;
    /// <summary>
    /// Both sizes come from the last LayoutElement found, and the snap maths treats every element
    /// as this size.
    /// </summary>
    float elementWidth = 0.0f;
    float elementHeight = 0.0f;

    /// <summary>
    /// m_isSnapping stays true after the target is reached, so Update keeps holding the content
    /// there until a drag begins.
    /// </summary>
    bool m_isSnapping = false;
    Vector3 m_snapPosition = Vector3.zero;
    RectTransform lastSelected = null;

    int lastSelectedIdx = -1;

    /// <summary>
    /// Start time and content position of the current drag, read by OnEndDrag to tell a flick from
    /// a slow drag.
    /// </summary>
    float m_startDragTime = 0.0f;
    Vector3 m_startDragPosition = Vector3.zero;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        scrollRect = GetComponent<ScrollRect>();
        content = scrollRect.content;

        // Icons must exist before InitCarrousel searches the children for LayoutElements.
        PopulateItems();

        InitCarrousel();

        if (prevButton != null)
        {
            prevButton.onClick.RemoveAllListeners();
            prevButton.onClick.AddListener(() =>
            {
                PrevElement();
            });
        }

        if (nextButton != null)
        {
            nextButton.onClick.RemoveAllListeners();
            nextButton.onClick.AddListener(() =>
            {
                NextElement();
            });
        }
    }

    public void SetDefaultSelected(string id)
    {
        // Matches by object name, which PopulateItems sets to the item id; an unknown id leaves
        // the previous selection in place.
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].name == id)
            {
                lastSelected = elements[i];
                lastSelectedIdx = i;
                break;
            }
        }
    }

    public void InitDefault()
    {
        // Rebuilding first gives the elements their final anchored positions, which SnapTo reads.
        ForceRebuildLayout();

        if (lastSelected == null && elements.Count > 0)
        {
            lastSelected = elements[0];
        }
        // Forced, so ITEM_SELECTED fires even for an element that is already selected; with no
        // elements lastSelected stays null and SnapTo returns early.
        SnapTo(lastSelected, true);
    }

    private void InitCarrousel()
    {
        elements.Clear();
        elementsButtons.Clear();

        LayoutElement[] layoutElements = GetComponentsInChildren<LayoutElement>(true);
        if (layoutElements.Length == 0)
        {
            return;
        }

        for (int i = 0; i < layoutElements.Length; i++)
        {
            elementWidth = layoutElements[i].preferredWidth;
            elementHeight = layoutElements[i].preferredHeight;

            // Each layout element must also carry a Button. idx is copied per iteration so each
            // listener captures its own index.
            Button button = layoutElements[i].GetComponent<Button>();
            RectTransform rt = layoutElements[i].GetComponent<RectTransform>();
            elements.Add(rt);

            int idx = i;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // Tapping the icon that is already selected does nothing; any other icon snaps
                // with force, so the panel is notified.
                if (lastSelected == elements[idx])
                {
                    return;
                }
                SnapTo(idx, true);
                this.lastSelectedIdx = idx;
            });

            elementsButtons.Add(button);
        }
    }

    private void PopulateItems()
    {
        // Old icons are removed before new ones are drawn from AssetPool. Each is named by item id
        // so selection events and SetDefaultSelected can find it, and its face sprite is "icon_"
        // plus the id.
        content.DestroyChildren();
        icons.Clear();
        var items = Store.GetItemsByCategory(ItemsCategory);

        for (int i = 0; i < items.Count; i++)
        {
            VirtualItem item = items[i];

            GameObject shopCharacterIconGO = AssetPool.Get("ShopCharacterIcon");
            shopCharacterIconGO.GetComponent<RectTransform>().SetParent(content, false);
            shopCharacterIconGO.transform.position = Vector3.zero;
            shopCharacterIconGO.transform.rotation = Quaternion.identity;
            shopCharacterIconGO.gameObject.SetActive(true);
            shopCharacterIconGO.name = item.ItemID;
            shopCharacterIconGO.transform.Find("Icon/Face").GetComponent<Image>().sprite = UISprites.Get("Character", "icon_" + item.ItemID);
            icons.Add(shopCharacterIconGO);
        }
    }

    public void ForceRebuildLayout()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }

    // Find element closest to center of scroller view on drag end
    RectTransform FindSnapElement(float dragOffset)
    {
        RectTransform returnElement = null;
        float minDiff = float.MaxValue;
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i] == null)
            {
                continue;
            }
            // Distance between the probe position and each element's absolute position along the
            // scroll axis; null entries are skipped, and strict less-than keeps the first element
            // on ties.
            float diff = Mathf.Abs(dragOffset - Mathf.Abs(IsHorizontal ? elements[i].anchoredPosition.x : elements[i].anchoredPosition.y));
            if (diff < minDiff)
            {
                minDiff = diff;
                returnElement = elements[i];
            }
        }

        return returnElement;
    }

    Vector3 snapDampVel = Vector3.zero;
    void Update()
    {
        if (!m_isSnapping)
        {
            return;
        }

        // Eases with SmoothDamp (0.05 s smooth time) until within 0.1 units, then sets the exact
        // target so the content stops on it.
        float diff = IsHorizontal ? content.anchoredPosition.x - m_snapPosition.x : content.anchoredPosition.y - m_snapPosition.y;
        if (Mathf.Abs(diff) > 0.1f)
        {
            content.anchoredPosition = Vector3.SmoothDamp(content.anchoredPosition, m_snapPosition, ref snapDampVel, 0.05f);
        }
        else
        {
            content.anchoredPosition = m_snapPosition;
        }
    }

    public void SnapTo (int idx, bool force = false)
    {
        RectTransform element = elements[idx];
        SnapTo(element, force);
    }

    public void SnapTo(RectTransform element, bool force = false)
    {
        if (element == null)
        {
            return;
        }
        Vector3 elementPosition = element.anchoredPosition;
        if (IsHorizontal)
        {
            // Horizontal: an element at x 250 with width 200 gives a content x of -150. Vertical:
            // an element at y -300 with height 100 gives 300 - 50 = 250. Only the scrolling axis
            // is written; the other component keeps its earlier value.
            m_snapPosition.x = -elementPosition.x + elementWidth / 2;
        }
        else
        {
            m_snapPosition.y = -elementPosition.y - elementHeight / 2;
        }
        m_isSnapping = true;

        // The event fires only for a new element or when forced, so re-snapping the current
        // element after an edge step stays silent.
        if (element != lastSelected || force)
        {
            // send event
            string view = this.ItemsView;
            string inventoryID = element.name;
            string category = this.ItemsCategory;
            ShopEvent.Emit("ITEM_SELECTED", null, null, null, inventoryID, category, view);
        }

        lastSelected = element;
        // The selected icon is scaled to 1.2 and every other icon to 1.
        UpdateScale(lastSelected);
    }

    public void UpdateScale(RectTransform selected)
    {
        for(int i=0; i<elements.Count; i++)
        {
            if (elements[i] == null)
                continue;

            if (elements[i] == selected)
            {
                elements[i].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                elements[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

    public void PrevElement()
    {
        if(lastSelected == null)
        {
            return;
        }

        // At the first or last element the current one is re-snapped, so the content settles back
        // without wrapping.
        int index = elements.FindIndex((RectTransform el) => el == lastSelected);
        if(index > 0)
        {
            SnapTo(index - 1);
        }
        else
        {
            SnapTo(lastSelected);
        }
    }

    public void NextElement()
    {
        if (lastSelected == null)
        {
            return;
        }

        int index = elements.FindIndex((RectTransform el) => el == lastSelected);
        if (index < elements.Count - 1)
        {
            SnapTo(index + 1);
        }
        else
        {
            SnapTo(lastSelected);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops easing so the drag controls the content, and resets all icons to normal scale
        // until a new selection.
        m_isSnapping = false;
        m_startDragPosition = content.anchoredPosition;
        m_startDragTime = Time.time;

        UpdateScale(null);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float dragEndTime = Time.time;
        float maxTime = 0.15f;
        float minOffset = 60.0f;
        float dragOffset = 0.0f;
        if (IsHorizontal)
        {
            dragOffset = Mathf.Abs(m_startDragPosition.x - content.anchoredPosition.x);
        }
        else
        {
            dragOffset = Mathf.Abs(m_startDragPosition.y - content.anchoredPosition.y);
        }

        // A flick takes under 0.15 s and moves more than 60 units: 80 units in 0.1 s steps one
        // element, while 80 units in 0.3 s falls through to nearest-element snapping.
        bool changeElement = (Mathf.Abs(dragEndTime - m_startDragTime) < maxTime) && (dragOffset > minOffset);
        if (changeElement)
        {
            // Horizontal content moving left (x decreasing) goes to the next element; vertical
            // content moving up (y increasing) does the same.
            bool toNext = IsHorizontal ? m_startDragPosition.x > content.anchoredPosition.x : m_startDragPosition.y < content.anchoredPosition.y;
            if (toNext)
            {
                NextElement();
            }
            else
            {
                PrevElement();
            }
        }
        else
        {
            float contentPos = IsHorizontal ? content.anchoredPosition.x : content.anchoredPosition.y;
            if (IsHorizontal)
            {
                // Clamping keeps the probe within the list. With width 200, five elements and
                // content at -330, the position stays -330, the probe is 330 + 100 = 430, and the
                // element whose |x| is nearest 430 wins.
                contentPos = Mathf.Clamp(contentPos, -elements.Count * elementWidth, 0.0f);
            }
            else
            {
                contentPos = Mathf.Clamp(contentPos, 0.0f, elements.Count * (elementHeight + horizontalSpace));
            }

            RectTransform element = FindSnapElement(Mathf.Abs(contentPos) + (IsHorizontal ? (elementWidth / 2) : (elementHeight / 2)));
            if (element == null)
            {
                return;
            }
            SnapTo(element);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Keeps snapping off while the pointer moves, so Update doesn't pull against the drag.
        m_isSnapping = false;
    }

    public void OnDestroyTab()
    {
        if (prevButton != null)
        {
            prevButton.onClick.RemoveAllListeners();
        }

        if (nextButton != null)
        {
            nextButton.onClick.RemoveAllListeners();
        }

        // Runs over elements.Count while indexing elementsButtons; InitCarrousel fills the two
        // lists in step.
        for (int i = 0; i < elements.Count; i++)
        {
            elementsButtons[i].onClick.RemoveAllListeners();
        }
        elementsButtons.Clear();
        elements.Clear();

        for (int i = 0; i < icons.Count; i++)
        {
            // Icons are destroyed rather than returned to the pool, and content and scrollRect are
            // cleared, so Init must run again before the carousel is used.
            Destroy(icons[i]);
        }
        icons.Clear();

        lastSelected = null;
        content = null;
        scrollRect = null;
    }
}
