/*
 * A named visibility preset: each item shows or hides one attached part when ApplyChanges runs,
 * after MapPart has matched parts to items by prefab name.
 */
using UnityEngine;
using System.Collections.Generic;
using Sprite = UnityEngine.Sprite;

//CLOTHINGSTATE
//toggling stickers, attachments
//e.g. normal head, cop hat, fireman, wig
using EltaDex.Utils;
using System.Xml.Serialization;

[System.Serializable]
public partial class InventoryState
{
    public string id;
    public List<InventoryStateItem> items = new List<InventoryStateItem>();

    public void MapPart(GameObject item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].MapPart(item);
        }
    }

    public void ApplyChanges()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].ApplyChanges();
        }
    }

    /// <summary>
    /// The copy gets new items without targets, so parts must be mapped again before it has any
    /// effect.
    /// </summary>
    public InventoryState Clone()
    {
        var _itemsCopy = new List<InventoryStateItem>();
        for (int i = 0; i < items.Count; i++)
        {
            _itemsCopy.Add(items[i].Clone());
        }

        return new InventoryState()
        {
            id = id,
            items = _itemsCopy
        };
    }
}
