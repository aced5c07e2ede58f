/*
 * Dresses a character rig by instantiating part prefabs under named bone transforms from an
 * InventoryModel, and switches parts on and off through the model's switch states. Load clones the
 * chosen model, after DetachInventory removes the previous model's parts by name. AttachInventory
 * instantiates each set's prefabs under its bone, maps each new part into the switch states,
 * applies default body visibility and reapplies the last state. Parts are found again by name, so
 * instance names must match prefab names.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Utils;

public class Inventory : MonoBehaviour
{
    public static List<string> CHARACTER_BONES = new List<string>() { "bone_body", "bone_arm_left", "bone_forearm_left", "bone_hand_left", "bone_arm_right", "bone_forearm_right", "bone_hand_right", "bone_head", "bone_hip_left", "bone_leg_left", "bone_foot_left", "bone_hip_right", "bone_leg_right", "bone_foot_right" };

    public InventoryModel model;

    /// <summary>
    /// Id passed to the last SetState call, kept even when no state matched, so AttachInventory can
    /// reapply it after a model swap.
    /// </summary>
    private string lastSwitchState;

    void Start()
    {
    }

    /// <summary>
    /// Applies only the first state whose id matches. With no model or no states nothing is
    /// recorded; otherwise the id is remembered whether or not a state matched.
    /// </summary>
    public void SetState(string id)
    {
        if (model == null || model.switchStates == null || model.switchStates.Count == 0)
        {
            return;
        }

        for (int i = 0; i < model.switchStates.Count; i++)
        {
            if (model.switchStates[i].id != id)
                continue;

            model.switchStates[i].ApplyChanges();
            break;
        }

        lastSwitchState = id;
    }

    public void AddState(InventoryState state)
    {
        if (model == null)
            return;

        if (model.switchStates.Contains(state))
            return;

        model.switchStates.Add(state);
    }

    public void AttachParts(string target, List<GameObject> parts)
    {
        var destination = FindChildRecursive(target);
        if (destination == null || parts == null)
        {
            return;
        }

        for(int i = 0; i < parts.Count; i++)
        {
            if (parts[i] == null)
                continue;
            var go = InstantiatePart(destination, parts[i]);
            // Mapping each new instance lets switch states whose prefab has the same name control
            // it.
            MapPartToSwitchState(go);
        }

    }

    /// <summary>
    /// Offers the part to every item of every state; items whose prefab name equals the part's name
    /// take it as their target, replacing any earlier one.
    /// </summary>
    private void MapPartToSwitchState(GameObject part)
    {
        for (int i = 0; i < model.switchStates.Count; i++)
        {
            model.switchStates[i].MapPart(part);
        }
    }

    /// <summary>
    /// Use this method to attach **.prefab** items to one bone
    /// Pass target as the name of target bone prefix with **bone_**
    /// </summary>
    /// <param name="target"></param>
    public void AttachParts(string target)
    {
        var parts = GetPartsByTargetId(target);
        if (parts == null)
            return;

        AttachParts(target, parts);
    }

    /// <summary>
    /// Use this method to detach **.prefab** items
    /// Pass target that you get from other sources.
    /// You must store them somewhere
    /// </summary>
    /// <param name="parts"></param>
    public void DetachParts(List<GameObject> parts)
    {
        if (parts == null)
            return;

        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] == null)
                continue;
            // Removes by name, so each entry removes the first matching child found, whichever
            // instance that is.
            RemovePart(parts[i].name);
        }
    }


    /// <summary>
    /// Use this method to detach **.prefab** items due to destination bone
    /// pass target as the name of target bone prefix with **bone_**
    /// </summary>
    /// <param name="target"></param>
    public void DetachParts(string target)
    {
        var parts = GetPartsByTargetId(target);
        if (parts == null)
            return;

        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] == null)
                continue;
            RemovePart(parts[i].name);
        }
    }

    public GameObject AttachPart(string target, GameObject prefab)
    {
        var destination = FindChildRecursive(target);
        return InstantiatePart(destination, prefab);
    }

    private GameObject InstantiatePart(Transform target, GameObject prefab)
    {
        // The new instance's world position and rotation equal the prefab root's values and are
        // reapplied as local values after parenting, so the prefab's authored offset becomes an
        // offset from the bone; scale is kept unchanged.
        var part = (GameObject)Instantiate(prefab);
        Transform partTransform = part.GetComponent<Transform>();

        Vector3 localPosition = partTransform.position;
        Quaternion localRotation = partTransform.rotation;
        Vector3 localScale = partTransform.localScale;

        partTransform.parent = target.transform;
        partTransform.localScale = localScale;
        partTransform.localPosition = localPosition;
        partTransform.localRotation = localRotation;

        // Dropping the "(Clone)" suffix Unity adds lets RemovePart and InventoryStateItem.MapPart
        // find the part by its prefab name.
        part.name = prefab.name;
        part.layer = LayerMask.NameToLayer(Globals.LAYER_NAME_PLAYER);

        return part;
    }

    public void RemovePart(string target_id)
    {
        var target = FindChildRecursive(target_id);
        if (target == null)
            return;

        // DestroyImmediate removes the object at once, so a part attached again straight after is
        // not confused with the old one in a name search.
        DestroyImmediate(target.gameObject);
    }

    public Transform GetPart(string target_id)
    {
        return FindChildRecursive(target_id);
    }

    public Transform FindChildRecursive(string name)
    {
        // Includes inactive children and this object itself, and returns the first name match in
        // hierarchy order, or null.
        var transforms = this.GetComponentsInChildren(typeof(Transform), true);
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i].gameObject.name == name)
            {
                return transforms[i] as Transform;
            }
        }

        return null;
    }

    public void AttachInventory()
    {
        foreach (var set in model.items)
        {
            AttachParts(set.id, set.items); //ex: set.id = "bone_head", set.items = ['headscarf_0'];!!!
        }

        // Body visibility runs after attaching and the last state is reapplied last, so a state's
        // visibility choices override the default body setting.
        SetDefaultBodyVisibility(model.UseDefaultBody);

        if (!string.IsNullOrEmpty(lastSwitchState))
        {
            SetState(lastSwitchState);
        }
    }

    public void SetDefaultBodyVisibility(bool isVisible = true)
    {
        if (transform == null)
        {
            return;
        }

        var parts = transform.GetComponentsInChildren<Transform>(true);
        foreach (var t in parts)
        {
            if (t == null || !t.name.Contains("bone_"))
                continue;

            //find default body (direct child that contains body_ prefix naming)
            foreach (Transform c in t.transform)
            {
                // A direct child counts as default body when its name starts with body_ and
                // contains neither bone_ nor _null: body_head is toggled, body_head_null is not.
                if (c == null || c.name.Contains("bone_") || c.name.Contains("_null") || !c.name.StartsWith("body_")) //default prefab have/had _null postfix, ignore
                    continue;

                //handle body hideup
                c.gameObject.SetActive(isVisible);
                // Only shown parts are mapped, so states can then toggle the default body too.
                if (isVisible)
                {
                    MapPartToSwitchState(c.gameObject);
                }
            }
        }
    }

    public void DetachInventory()
    {
        foreach (var set in model.items)
        {
            DetachParts(set.items);
        }

        // Clearing the model tells Load there is nothing left to detach.
        model = null;
    }

    public List<GameObject> GetPartsByTargetId(string target)
    {
        var preset = model.items.Find((set) =>
        {
            return set.id == target;
        });

        return preset != null ? preset.items : null;
    }

    public List<GameObject> GetPartsContaining(string keyword)
    {
        var gos = new List<GameObject>();
        var transforms = this.GetComponentsInChildren(typeof(Transform), true);
        for (int i = 0; i < transforms.Length; i++)
        {
            // Skips every transform whose name starts with bone, so only attached and body parts
            // are matched by substring.
            if (transforms[i].gameObject.name.StartsWith("bone"))
                continue;

            if (transforms[i].gameObject.name.Contains(keyword))
            {
                gos.Add(transforms[i].gameObject);
            }
        }

        return gos;
    }

    /// <summary>
    /// Get a random non-pet Inventory id
    /// </summary>
    /// <returns></returns>
    public static string GetRandomInventory()
    {
        string randomId = string.Empty;
        // Returns string.Empty when every supported model is a pet or none are loaded.
        List<InventoryModel> nonPetInventories = InventoryModel.GetSupported().FindAll((x) => !x.IsPet);
        if (nonPetInventories.Count > 0)
        {
            //randomly pick one
            randomId = nonPetInventories[new System.Random().Next(nonPetInventories.Count)].id;
        }

        return randomId;
    }

    public Inventory Load(string id)
    {
        // An empty id or an unknown model is logged and leaves the current model and its parts in
        // place.
        if (string.IsNullOrEmpty(id))
        {
            Debug.Log("Attempt to load an Empty Inventory");
            return this;
        }

        var m = InventoryModel.Load(id);
        if (m == null)
        {
            Debug.Log("Character can not load Inventory with id: " + id);
            return this;
        }

        if (model != null)
        {
            DetachInventory();
        }

        // Cloning gives the switch states fresh items, so the scene targets set by MapPart stay
        // out of the shared asset; the set lists themselves are shared.
        model = m.Clone();
        AttachInventory();

        return this;
    }

    public void DisableBoneMeshRenderers()
    {
        var mdrs = gameObject.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var mr in mdrs)
        {
            mr.enabled = false;
        }
    }

    public void EnableBoneMeshRenderers()
    {
        var mdrs = gameObject.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var mr in mdrs)
        {
            mr.enabled = true;
        }
    }

    public void EmitActionEvent(AnimationActionEventTypes eventType)
    {
        
        if (model == null)
        {
            return;
        }

        // The event type's string name doubles as a state id, so a state named after an event is
        // applied before the event is emitted.
        SetState(AnimationActionEvent.TypeToString((int)eventType));
        AnimationActionEvent.Emit(AnimationActionEvent.TypeToString((int)eventType), this, true);
    }
}
