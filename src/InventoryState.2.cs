using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InventoryState
{
  public string id;
  public List<InventoryStateItem> items = new List<InventoryStateItem>();

  public InventoryState ApplyChanges()
  {
    for (var i = 0; i < items.Count; i++)
    {
      items[i].ApplyChanges();
    }

    return this;
  }

  public InventoryState MapPart(GameObject item)
  {
    for (var i = 0; i < items.Count; i++)
    {
      items[i].MapPart(item);
    }

    return this;
  }

  /// <summary>
  /// Duplicates are judged by List.Contains, meaning the item's Equals; adding one already present
  /// leaves the list unchanged.
  /// </summary>
  public InventoryState Add(InventoryStateItem item)
  {
    if (items.Contains(item))
    {
      return this;
    }

    items.Add(item);

    return this;
  }

  public InventoryState Remove(InventoryStateItem item)
  {
    if (!items.Contains(item))
    {
      return this;
    }

    items.Remove(item);

    return this;
  }

  /// <summary>
  /// The copy gets its own list, filled with each item's Clone result.
  /// </summary>
  public InventoryState Clone()
  {
    var clone = new InventoryState { id = this.id };
    for (var i = 0; i < items.Count; i++)
    {
      clone.items.Add(items[i].Clone());
    }

    return clone;
  }
}
