/*
 * Shows the player's coin count in the attached Text, capped at "999", and refreshes it each frame
 * only while the shared event system object is active, which Post turns off during requests.
 */
using UnityEngine.UI;
using UnityEngine;

public class NBPTGemTextUpdate : MonoBehaviour
{

    private Text gemCountText;

    private void Awake()
    {
        if (gemCountText == null && GetComponent<Text>() != null)
        {
            gemCountText = GetComponent<Text>();
        }
    }

    private void OnEnable()
    {
        if (gemCountText != null)
        {
            SetText();
        }
    }

    void Update()
    {
        if (NBPTMainSystem.eventSystemObj.activeSelf)
        {
            SetText();
        }
    }

    void SetText()
    {
        if (NBPTMainSystem.userStatus != null)
        {
            // coin.Value throws if coin is null.
            if (NBPTMainSystem.userStatus.coin.Value > 999)
            {
                gemCountText.text = "999";
            }
            else
            {
                gemCountText.text = NBPTMainSystem.userStatus.coin.Value.ToString();
            }
        }
    }
}
