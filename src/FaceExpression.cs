/*
 * Drives a character's face sprite from a FaceExpressionModel, using the SpriteRenderer found
 * under the Inventory's bone_face part. SetFace picks the model by id and reapplies the stored
 * expression. SetExpression swaps the sprite and finds the renderer lazily. ToggleExpressions
 * shows one expression, then another after a delay, through a Timer tagged with this instance's
 * id. Each setter first sets enabled from IsAllowed, so an inventory that disallows face animation
 * switches the component off, which also runs OnDisable.
 */
using UnityEngine;
using EltaDex.Utils;

[RequireComponent(typeof(Inventory))]
public class FaceExpression : MonoBehaviour
{

    public FaceExpressionModel model;
    public FaceExpressionType expression = FaceExpressionType.IDLE;

    private SpriteRenderer FaceRenderer;
    public Inventory inventory;

    #region modifiers

    /// <summary>
    /// Picks the supported model with this id, or null when none matches, without touching the
    /// renderer or the expression.
    /// </summary>
    public FaceExpression Load(string id)
    {
        model = FaceExpressionModel.GetSupported()
            .Find((item) =>
            {
                return item.id == id;
            });

        return this;
    }

    #endregion

    #region SpriteRenderer

    public void FindFaceRenderer()
    {
        if (inventory == null)
        {
            inventory = GetComponent<Inventory>();
        }


        // Uses the first child of bone_face as the face sprite; with no child, FaceRenderer keeps
        // its old value.
        var face = inventory.GetPart("bone_face");

        if (face.transform.childCount > 0)
        {
            var child = face.transform.GetChild(0).gameObject;
            FaceRenderer = child.GetComponent<SpriteRenderer>();
        }
    }

    public void SetSpriteRenderer(SpriteRenderer renderer)
    {
        FaceRenderer = renderer;
        SetExpression(expression);
    }

    #endregion

    #region utils

    public int GetHeadSortingDepth()
    {
        // Places the face 15 sorting orders above the head; a head at order 10 gives 25.
        return inventory.GetPart("body_head").GetComponent<SpriteRenderer>().sortingOrder + 15;
    }

    public int GetHeadSortingID()
    {
        return inventory.GetPart("body_head").GetComponent<SpriteRenderer>().sortingLayerID;
    }

    public bool IsAllowed()
    {
        if (inventory == null)
            return false;

        return inventory.model == null? true : inventory.model.AllowFaceAnimation;
    }

    #endregion

    #region setters

    public FaceExpression SetFace(string id)
    {
        enabled = IsAllowed();
        if (!enabled)
            return this;

        model = FaceExpressionModel.GetSupported()
            .Find((item) =>
            {
                return item.id == id;
            });

        FindFaceRenderer();
        SetExpression(expression);
        return this;
    }

    public void SetExpression(FaceExpressionType expression)
    {
        enabled = IsAllowed();
        if (!enabled || model == null) return;

        this.expression = expression;

        if (model == null)
        {
            return;
        }

        var exp = model.FindExpression(expression);
        if (exp == null)
        {
            return;
        }


        if (FaceRenderer == null)
        {
            FindFaceRenderer();
        }

        if (FaceRenderer == null)
        {
            return;
        }

        FaceRenderer.sprite = exp.sprite;
    }


    public void ToggleExpressions(FaceExpressionType firstExp, FaceExpressionType secondExp, float changeTime)
    {
        SetExpression(firstExp);
        // The tag is the instance id, so OnDisable can stop the pending switch to the second
        // expression.
        Timer.Wait(changeTime).Tag(GetInstanceID().ToString()).Unique()
            .OnComplete(() =>
            {
                SetExpression(secondExp);
            })
            .Start();
    }

    #endregion

    void OnDisable()
    {
        Timer.Stop(GetInstanceID().ToString());
    }
}
