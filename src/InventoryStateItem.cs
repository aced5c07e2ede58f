/*
 * Links a prefab to its attached instance by name and sets that instance active or inactive to
 * match IsVisible.
 */
using UnityEngine;

[System.Serializable]
public class InventoryStateItem
{
    public GameObject prefab;

    [System.NonSerialized]
    public GameObject target;

    public bool IsVisible = true;

    public void MapPart(GameObject item)
    {
        if (prefab == null || item == null)
            return;

        if (item.name == prefab.name)
        {
            target = item;
        }
    }

    public void ApplyChanges()
    {
        // Does nothing until MapPart has found a part with the prefab's name.
        if (target == null)
            return;

        target.SetActive(IsVisible);
    }

    public InventoryStateItem Clone()
    {
        return new InventoryStateItem()
        {
            IsVisible = IsVisible,
            prefab = prefab
        };
    }
}
