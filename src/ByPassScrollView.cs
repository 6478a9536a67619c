using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine.UI;
#if UNITY_EDITOR
using HierarchyIconDisplay;
#endif

[ExecuteInEditMode]
public class ByPassScrollView : MonoBehaviour
{
    [SerializeField]
    private GameObject thisParentLayer;
    [SerializeField]
    private GameObject targetParentLayer;
    [SerializeField]
    private GameObject targetScrollViewObj;
    [SerializeField]
    private CommonUI commonui_show;
    [SerializeField]
    private CommonUI commonui_hide;

    [SerializeField]
    private ReturnButtonScript returnbutton;

    private GameObject targetContentObj;
    private GameObject thisContentObj;
    private RectTransform targetParentLayerRT;
    private RectTransform thisParentLayerRT;
    private RectTransform targetRT;
    private RectTransform thisRT;
    private ScrollRect targetScrollRect;
    private ScrollRect thisScrollRect;
    private Scrollbar targetVerticalScrollbar;
    private Scrollbar targetHorizontalScrollbar;
    private ContentSizeFitter targetContentSizeFitter;
    private ContentSizeFitter thisContentSizeFitter;

    //スクロールする対象のオブジェクトUIを入れる
    public List<Button> buttons = new List<Button>();
    private void Awake()
    {
        if (thisParentLayer != null)
        {
            thisParentLayerRT = thisParentLayer.GetComponent<RectTransform>();
        }
        if (targetParentLayer != null)
        {
            targetParentLayerRT = targetParentLayer.GetComponent<RectTransform>();
        }
        thisContentObj = transform.Find("Content").gameObject;
        targetContentObj = targetScrollViewObj.transform.Find("Content").gameObject;
        targetRT = targetScrollViewObj.GetComponent<RectTransform>();
        thisRT = GetComponent<RectTransform>();

        targetScrollRect = targetScrollViewObj.GetComponent<ScrollRect>();
        thisScrollRect = GetComponent<ScrollRect>();
        if (targetScrollViewObj.transform.Find("Scrollbar") != null)
        {
            targetVerticalScrollbar = targetScrollViewObj.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        }
        if (targetScrollRect.horizontalScrollbar != null)
        {
            targetHorizontalScrollbar = targetScrollRect.horizontalScrollbar;
        }

        targetContentSizeFitter = targetScrollRect.content.GetComponent<ContentSizeFitter>();
        thisContentSizeFitter = thisScrollRect.content.GetComponent<ContentSizeFitter>();

        buttons.Clear();

    }
    void Start()
    {
        bool hasMyScroll = false;
        if (GetComponent<MyScroll>() != null)
        {
            hasMyScroll = true;
        }
        if (hasMyScroll == true)
        {
            GetComponent<MyScroll>().buttons = buttons;
            GetComponent<MyScroll>().ButtonUpdate();
        }

    }
    void Update()
    {
        if (targetRT != null)
        {
            TargetUpdate();
        }
    }
    void FixedUpdate()
    {

    }
    void LateUpdate()
    {
        targetContentObj.transform.localPosition = thisContentObj.transform.localPosition;
    }

    void TargetUpdate()
    {
        if (thisParentLayerRT != null && targetParentLayerRT != null)
        {
            targetParentLayerRT.localPosition = thisParentLayerRT.localPosition;
            targetParentLayerRT.sizeDelta = thisParentLayerRT.sizeDelta;
            targetParentLayerRT.anchoredPosition = thisParentLayerRT.anchoredPosition;
            targetParentLayerRT.pivot = thisParentLayerRT.pivot;
            targetParentLayerRT.localRotation = thisParentLayerRT.localRotation;
            targetParentLayerRT.localScale = thisParentLayerRT.localScale;
        }

        targetRT.localPosition = thisRT.localPosition;
        targetRT.sizeDelta = thisRT.sizeDelta;
        targetRT.anchoredPosition = thisRT.anchoredPosition;
        targetRT.pivot = thisRT.pivot;
        targetRT.localRotation = thisRT.localRotation;
        targetRT.localScale = thisRT.localScale;

        if (targetVerticalScrollbar != null && thisScrollRect != null)
        {
            targetVerticalScrollbar.value = thisScrollRect.verticalScrollbar.value;
            targetVerticalScrollbar.size = thisScrollRect.verticalScrollbar.size;
        }
        if (targetHorizontalScrollbar != null && thisScrollRect != null)
        {
            targetHorizontalScrollbar.value = thisScrollRect.horizontalScrollbar.value;
            targetHorizontalScrollbar.size = thisScrollRect.horizontalScrollbar.size;
        }

        if (targetContentSizeFitter != null && thisContentSizeFitter != null)
        {
            targetContentSizeFitter.horizontalFit = thisContentSizeFitter.horizontalFit;
            targetContentSizeFitter.verticalFit = thisContentSizeFitter.verticalFit;
        }

    }


}
