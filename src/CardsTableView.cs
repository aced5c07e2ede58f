/*
 * Fills a grid with one pooled small card for each skill card in the global collection, each shown
 * face up with its details. Loading rebuilds the grid.
 */
using EltaDex.Pool;
using UnityEngine;
using EltaDex.Utils;

public class CardsTableView : TableView
{
    public override void OnLoadItems(object data)
    {
        // Only the horizontal position is reset to the left edge; the vertical scroll is kept.
        scrollView.normalizedPosition = new Vector2(0, scrollView.normalizedPosition.y);

        UpdateItemsGUI();
    }

    public override void OnUpdateItemsGUI()
    {
        for (int i = 0; i < SkillCards.Cards.Count; i++)
        {
            var card = SkillCards.Cards[i];
            var item = AssetPool.Get("SmallCard");

            // A pooled object can keep its last transform, so it is reset first and then parented
            // with worldPositionStays false.
            item.transform.position = Vector3.zero;
            item.transform.rotation = Quaternion.identity;
            item.transform.SetParent(grid, false);
            item.SetActive(true);

            AddItem(item);

            var view = item.GetComponent<SmallCardView>();

            view.ShowFront();
            view.PopulateInfo(card.CardID);
        }
    }
}
