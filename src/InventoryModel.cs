/*
 * Describes one outfit asset: bone-keyed sets of part prefabs, face and default-body flags, a pet
 * flag and named switch states. It also keeps a static cache of all outfit assets under the
 * inventory resource path. GetSupported fills the cache and drops the entry with id Empty, and
 * Load looks in the cache, then falls back to a single Resources.Load and adds what it finds.
 * Clone gives each character its own switch-state objects while sharing the part lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EltaDex.Utils;

public class InventoryModel : ScriptableObject
{
    public string id;

    public List<InventorySet> items;
    public bool AllowFaceAnimation = true;
    public bool UseDefaultBody = true;


    /// <summary>
    /// Named visibility presets; Inventory applies them by id and fills their targets at runtime.
    /// </summary>
    public List<InventoryState> switchStates;

    [System.NonSerialized]
    [HideInInspector]
    public GameObject target; //base gameObject to keep track of child transforms - might not use this

    public bool IsPet;


    static List<InventoryModel> SupportedModels;

    public static List<InventoryModel> GetSupported(bool refresh = false)
    {
        if (SupportedModels == null || refresh)
        {
            SupportedModels = Resources.LoadAll<InventoryModel>(Globals.PATH_CHARACTER_INVENTORY).ToList<InventoryModel>();
            SupportedModels.RemoveAll((x) => x.id == "Empty"); //remove instruction object
        }

        return SupportedModels;
    }

    public static InventoryModel Load(string id)
    {
        // Loads the cache on first use, so Load works before any GetSupported call.
        if (SupportedModels == null)
        {
            GetSupported();
        }

        var model = SupportedModels.Find((item) =>
        {
            return item.id == id;
        });


        if (model != null)
        {
            return model;
        }

        string uri = Globals.PATH_CHARACTER_INVENTORY + id;

        model = Resources.Load<InventoryModel>(uri);
        if (model == null)
        {
            Debug.Log(string.Format("Could not load inventory model: {0}", id));
            return null;
        }

        SupportedModels.Add(model);
        return model;
    }


    /// <summary>
    /// Unlike Load, this needs the cache to exist already.
    /// </summary>
    public static void Reload(string id)
    {
        var model = Resources.Load<InventoryModel>(Globals.PATH_CHARACTER_INVENTORY + id);
        if (model != null && !SupportedModels.Contains(model))
        {
            SupportedModels.Add(model);
        }
    }

    public static bool Save(InventoryModel model)
    {
        bool saved = false;

        return saved;
    }

    public static void Delete(InventoryModel model)
    {
    }

    List<GameObject> GetPartsByTargetId(string group)
    {
        return this.GetType().GetField(group + "_items").GetValue(this) as List<GameObject>;
    }

    /// <summary>
    /// Creates an empty set for every transform under the target whose name contains bone_, the
    /// target included; with no target both lists start empty.
    /// </summary>
    public static InventoryModel Create(GameObject target = null)
    {
        var model = ScriptableObject.CreateInstance<InventoryModel>();
        model.target = target;
        model.items = new List<InventorySet>();
        model.switchStates = new List<InventoryState>();

        if (target == null)
            return model;

        var transforms = target.GetComponentsInChildren<Transform>(true);
        foreach (var t in transforms)
        {
            if (!t.name.Contains("bone_"))
                continue;
            model.items.Add(new InventorySet() { id = t.name, items = new List<GameObject>() });
        }

        return model;
    }

    public static bool Exists(string id)
    {
        return false;
    }

    public static bool IsSupported(string id)
    {
        return SupportedModels.Find((item) =>
        {
            return item.id == id;
        }) != null;
    }

    /// <summary>
    /// True when any set holds a non-null prefab with exactly this name.
    /// </summary>
    public bool ContainsPart(string partName)
    {
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            for (int j = 0; j < item.items.Count; j++)
            {
                if (item.items[j] == null)
                    continue;

                if (item.items[j].name == partName)
                    return true;
            }

        }

        return false;
    }

    /// <summary>
    /// Switch states are cloned item by item so runtime targets are not shared, but items is the
    /// same list object, so changing a set through the clone changes the source asset too.
    /// </summary>
    public InventoryModel Clone()
    {
        var _switchStates = new List<InventoryState>();
        for (int i = 0; i < switchStates.Count; i++)
        {
            _switchStates.Add(switchStates[i].Clone());
        }

        var model = ScriptableObject.CreateInstance<InventoryModel>();
        model.id = id;
        model.AllowFaceAnimation = AllowFaceAnimation;
        model.IsPet = IsPet;
        model.UseDefaultBody = UseDefaultBody;
        model.target = target;
        model.items = items;
        model.switchStates = _switchStates;

        return model;
    }
}
