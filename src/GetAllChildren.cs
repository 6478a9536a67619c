using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The direct children of an object, in hierarchy order (a card row's six cells, a list's rows).
/// </summary>
public static class GetAllChildren
{
    public static List<GameObject> GetAll(GameObject obj)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in obj.transform)
        {
            children.Add(child.gameObject);
        }
        return children;
    }
}
