/*
 * Decides from a scene name whether the header or the footer bar should be shown, with the same
 * rules for both types.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeaderHooterCommonScript : MonoBehaviour
{
    public enum Type
    {
        Header, Footer
    }

    /// <summary>
    /// シーン名からいらねーシーンを検出してHeaderとFooterを表示しないようにする
    /// </summary>
    static public bool CheckHeaderFooter(Scene scene, Type type)
    {
        // Listed scenes always hide the bar. LanguageSelect hides it until nbpt_first_startup is
        // non-zero; after that, like every other scene, it shows the bar unless
        // ADVManager.advReturn is true.
        if (type == Type.Header)
        {
            switch (scene.name)
            {
                case "Main":
                case "Stopover":
                case "Top":
                case "Loading":
                case "DownloadAssets":
                case "PrivacyPolicy":
                case "LoginBonus":
                case "HowToPlay":
                case "FAQ":
                case "ScriptWorkTitle":
                case "PrologueEnd":
                    return false;

                case "LanguageSelect":
                    // A missing nbpt_first_startup key reads as 0, so LanguageSelect hides the bar
                    // wherever the key was never set.
                    if(PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        if (ADVManager.advReturn)
                        {
                            return false;
                        }
                        return true;
                    }

  

                default:
                    if (ADVManager.advReturn)
                    {
                        return false;
                    }
                    return true;
            }
        }
        else if (type == Type.Footer)
        {
            // Same scene list and rules as the header branch; a change made to one list is not
            // applied to the other.
            switch (scene.name)
            {
                case "Main":
                case "Stopover":
                case "Top":
                case "Loading":
                case "DownloadAssets":
                case "PrivacyPolicy":
                case "LoginBonus":
                case "HowToPlay":
                case "FAQ":
                case "ScriptWorkTitle":
                case "PrologueEnd":
                    return false;

                case "LanguageSelect":
                    if (PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0)
                    {
                        return false;
                    }
                    else
                    {
                        if (ADVManager.advReturn)
                        {
                            return false;
                        }
                        return true;
                    }



                default:
                    if (ADVManager.advReturn)
                    {
                        return false;
                    }
                    return true;
            }
        }

        // Reached only for a Type value other than Header or Footer, which hides the bar.
        return false;
    }
}
