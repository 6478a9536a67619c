/*
 * Caches this GameObject's CanvasGroup at Start and holds an Inspector-set material.
 */
using UnityEngine;

public class GroupFade : MonoBehaviour
{
    CanvasGroup canvasgroup;
    [SerializeField]
    Material imageMaterial;

    void Start()
    {
        canvasgroup = GetComponent<CanvasGroup>();
    }
}
