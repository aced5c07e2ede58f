using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adding and removing entries; the fields, MapPart, ApplyChanges and Clone are in InventoryState.cs.
/// </summary>
public partial class InventoryState
{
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
}
