/*
 * Lists the part prefabs to attach under the bone named by id.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class InventorySet
{
    public string id;

    public List<GameObject> items;
}
