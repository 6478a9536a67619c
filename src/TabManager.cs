using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of tab buttons: tabNo is the index of the tab last pressed (0 at start). ListType names the
/// tabs of the scenario album's two rows: LIST in the first, ALL and NOW_CHARA in the second.
/// </summary>
public class TabManager : MonoBehaviour
{
    public enum ListType
    {
        LIST = 0,
        ALL = 0,
        NOW_CHARA = 1,
    }

    public Button[] tabs;
    public int tabNo;

    void Awake()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            int no = i;
            tabs[i].onClick.AddListener(() => tabNo = no);
        }
    }
}
