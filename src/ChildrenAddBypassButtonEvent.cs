using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 同じ子供階層のイベントを登録していくスクリプト
/// </summary>
public class ChildrenAddBypassButtonEvent : MonoBehaviour
{
    [SerializeField] GameObject targetGameObject;// 子を検索するオブジェクト
    void Awake()
    {
        // Both lists are paired by index, so the target hierarchy must list its children in the
        // same order as this one.
        List<GameObject> addGameObject1 = GetAllChildren.GetAll(gameObject);
        List<GameObject> addintoGameObject2 = GetAllChildren.GetAll(targetGameObject);

        // Index i of the target list must exist for every child here that has a Button, or the
        // lookup below throws.
        for (int i = 0; i < addGameObject1.Count; i++)
        {
            if (addGameObject1[i].GetComponent<Button>() != null)
            {
                BypassButtonEvent test = addGameObject1[i].AddComponent<BypassButtonEvent>();
                test.onPointerEnter = true;
                test.target = addintoGameObject2[i].GetComponent<Button>();
            }
        }
        
    }
}
