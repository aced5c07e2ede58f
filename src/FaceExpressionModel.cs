/*
 * Holds a face asset's id and its list of expression sprites, plus a static cache of every such
 * asset under the faces resource path. GetSupported fills the cache lazily and can rebuild it on
 * request. IsSupported and Reload read the cache directly, so GetSupported must have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using EltaDex.Utils;


public class FaceExpressionModel : ScriptableObject
{
    #region supported models
	static List<FaceExpressionModel> SupportedModels;

    public static bool IsSupported(string id)
    {
        return SupportedModels.Find((item) =>
        {
            return item.id == id;
        }) != null;
    }

    public static void Reload(string id)
    {
        var model = Resources.Load<FaceExpressionModel>(Globals.PATH_CHARACTER_FACES + id);
        if (model != null && !SupportedModels.Contains(model))
        {
            SupportedModels.Add(model);
        }
    }

    public static bool Exists(string id)
    {
        // Checks for the asset file on disk relative to the working directory, not through
        // Resources; for id "cat" the path is Assets/Resources/, then the faces path, then
        // cat.asset.
        var uri = "Assets/Resources/" + Globals.PATH_CHARACTER_FACES + id + ".asset";
        return System.IO.File.Exists(uri);
    }

    public static List<FaceExpressionModel> GetSupported(bool refresh = false)
    {
        if (SupportedModels == null || refresh)
        {
            SupportedModels = Resources.LoadAll<FaceExpressionModel>(Globals.PATH_CHARACTER_FACES).ToList<FaceExpressionModel>();
        }

        return SupportedModels;
    }
    #endregion

    #region model props

    public string id;

    public List<FaceExpressionEntry> expressions = new List<FaceExpressionEntry>();

    #endregion

    #region modifiers

    /// <summary>
    /// Builds a new instance with new entry objects that point to the same sprites, so editing the
    /// copy's list leaves the original's list unchanged.
    /// </summary>
    public FaceExpressionModel Clone()
    {
        var model = Create();

        foreach (var entry in expressions)
        {
            model.expressions.Add(new FaceExpressionEntry()
            {
                expression = entry.expression,
                sprite = entry.sprite
            });
        }

        model.id = id;

        return model;
    }

    public static FaceExpressionModel Create()
    {
        var model = ScriptableObject.CreateInstance<FaceExpressionModel>();
        return model;
    }

    public static bool Save(FaceExpressionModel model)
    {
        bool saved = false;

        return saved;
    }

    public static void Delete(FaceExpressionModel model)
    {
    }

    public void AddExpression(FaceExpressionEntry expression)
    {
        expressions.Add(expression);
    }

    /// <summary>
    /// Linear search that returns the first entry of the given type, or null when there is none or
    /// the list is null.
    /// </summary>
    public FaceExpressionEntry FindExpression(FaceExpressionType type)
    {
        if (expressions == null)
        {
            return null;
        }

        for (int i = 0; i < expressions.Count; i++)
        {
            if (expressions[i].expression == type)
                return expressions[i];
        }

        return null;
    }

    #endregion
}
