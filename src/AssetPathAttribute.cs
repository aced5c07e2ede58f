/*
 * Property attribute holding a label, a System.Type and an isResource flag, each set once by the
 * constructor and read back through getters.
 */
using UnityEngine;

public class AssetPathAttribute : PropertyAttribute
{
    System.Type type;
    string label;
    public bool isResource;
    public AssetPathAttribute(string l, System.Type t, bool isR)
    {
        this.type = t;
        this.label = l;
        isResource = isR;
    }

    public System.Type GetAttributeType()
    {
        return type;
    }

    public string GetLabel()
    {
        return label;
    }
}
