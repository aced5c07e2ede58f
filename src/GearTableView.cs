/*
 * Rebuilds the gear list as one pooled small card per entry in Gear.map, showing each card's front
 * with its gear details. Loading resets the horizontal scroll before redrawing.
 */
using UnityEngine;
using EltaDex.Pool;

public class GearTableView : TableView
{
    public override void OnLoadItems(object data)
    {
        // Only x is reset to 0; the vertical position is kept.
        scrollView.normalizedPosition = new Vector2(0, scrollView.normalizedPosition.y);

        UpdateItemsGUI();
    }

    public override void OnUpdateItemsGUI()
    {
        for (int i = 0; i < Gear.map.Count; i++)
        {
            GearItem item = Gear.map[i];

            // Pooled cards may carry an old pose, so position and rotation are reset, and
            // SetParent with false keeps that local pose under the grid.
            GameObject cardViewObject = AssetPool.Get("SmallCard");
            cardViewObject.transform.position = Vector3.zero;
            cardViewObject.transform.rotation = Quaternion.identity;
            cardViewObject.transform.SetParent(grid, false);
            cardViewObject.SetActive(true);

            AddItem(cardViewObject);

            SmallCardView smallCard = cardViewObject.GetComponent<SmallCardView>();

            smallCard.ShowFront();
            smallCard.PopulateGearInfo(item, false);
        }
    }
}
