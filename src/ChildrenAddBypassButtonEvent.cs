/*
 * In Awake, each object in GetAllChildren.GetAll's list for this object that has a Button gets a
 * BypassButtonEvent. Each one has onPointerEnter on and targets the Button at the same index in
 * the list for targetGameObject.
 */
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
        List<GameObject> children = GetAllChildren.GetAll(gameObject);
        List<GameObject> targetChildren = GetAllChildren.GetAll(targetGameObject);

        for (int i = 0; i < children.Count; i++)
        {
            if (children[i].GetComponent<Button>() != null)
            {
                BypassButtonEvent bypassEvent = children[i].AddComponent<BypassButtonEvent>();
                bypassEvent.onPointerEnter = true;
                // Both lists must share order and the target list must be at least as long, or
                // this indexes out of range or picks the wrong button.
                bypassEvent.target = targetChildren[i].GetComponent<Button>();
            }
        }
        
    }
}
