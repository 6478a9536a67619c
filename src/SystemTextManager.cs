/*
 * Holds the game's localized system strings and picks the variant for the active language.
 * InitSystemText parses the Resources asset Json/SystemText into the static systemTextJson tree,
 * and it must run before any getter or this component's Awake, both of which dereference that
 * tree. Each string entry carries en, fr, de and ja variants, each with a title and a body. The
 * four getters pick one variant by a code such as "_en", fall back to ja, and strip tab
 * characters. A component instance shows the privacy policy text in its target Text and sizes it
 * to fit.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class SystemTextManager : MonoBehaviour {

    /// <summary>
    /// Root of the parsed JSON; LitJson maps object keys onto these public fields by name, so
    /// renaming a field stops its key from loading, and a key absent from the file leaves the field
    /// null.
    /// </summary>
    [System.Serializable]
    public class SystemTextJson {
        public SystemTextItem_Help help;
        public SystemTextItem_ETC etc;
    }
    /// <summary>
    /// Help-page strings, one multilingual entry per topic.
    /// </summary>
    [System.Serializable]
    public class SystemTextItem_Help {
        public SystemLanguage story;
        public SystemLanguage storyGauge;
        public SystemLanguage affection;
        public SystemLanguage gem;
        public SystemLanguage useOfMaterials;
        public SystemLanguage dataTransfer;
        public SystemLanguage compatibleTerminal;
        public SystemLanguage compatibleTerminal_ios;
        public SystemLanguage inquire;
        public SystemLanguage privacyPolicy;
        public SystemLanguage termsOfService;

    }

    /// <summary>
    /// Dialog, label and message strings; StoryManager reads
    /// whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset from here.
    /// </summary>
    [System.Serializable]
    public class SystemTextItem_ETC {
        public SystemLanguage appName;
        public SystemLanguage mailerRequestTitle;
        public SystemLanguage mailerRequestCAUTION;
		public SystemLanguage startLanguageSelect;
        public SystemLanguage dontDisplay;
        public SystemLanguage useYourGems;
        public SystemLanguage possessionDiamond;
        public SystemLanguage LetsPurchaseGems;
        public SystemLanguage diaPurchaseText1;
        public SystemLanguage diaPurchaseText2;
        public SystemLanguage yourChoiceIncreased;
        public SystemLanguage before;
        public SystemLanguage now;
        public SystemLanguage useYourGemsToEarnTheTrust;
        public SystemLanguage buyGemsToEarnTheTrust;
        public SystemLanguage useYourGemsToEarnTheAffection;
        public SystemLanguage buyGemsToEarnTheAffection;
        public SystemLanguage youCanDoItAsManyTimesAsYouLike;
        public SystemLanguage thereIsCharacterNameLimit;
        public SystemLanguage informationWillNotBeShared;
        public SystemLanguage letsCreateTheNecessaryCodeForDateTakeover;
        public SystemLanguage enterThePassword;
        public SystemLanguage passwordSetAtCodeCreation;
        public SystemLanguage pleaseInputUsingHalfWidthEnglishNumbersAndLetters;
        public SystemLanguage pleaseInputPassword;
        public SystemLanguage afterInputTheCodeIsCreatedAutomatically;
        public SystemLanguage retypePassword;
        public SystemLanguage pleaseSaveCarefullyWithScreenshotsAndMemosEtc;
        public SystemLanguage ifYouTakeoverBetweenDifferentOSs;
        public SystemLanguage whenTrasrferOfTheAbovePattern;
        public SystemLanguage afterDownloadingTheGameOnTheDestinationTerminal;
        public SystemLanguage enterYourDataTransferIDAndPassword;
        public SystemLanguage currentPlayDataWillBeDeleted;
        public SystemLanguage notes;
        public SystemLanguage iDAndPASSAreWrong;
        public SystemLanguage displayHistoryFor14Days;
        public SystemLanguage youHaveUsedGemsToReplenish;
        public SystemLanguage thereAreNoUnreceivedItems;
        public SystemLanguage deletingTheCachedData;
        public SystemLanguage nameChangeCompleted;
        public SystemLanguage couldNotConnectToTheNetworkDoYouWantToReconnect;
        public SystemLanguage timeIsOutOfOrder;
        public SystemLanguage inPreparationPleaseTryAgainAfterAWhile;
        public SystemLanguage skippingIsPossibleAfterTheNextTime;
        public SystemLanguage timeSettingErrorPleaseRestartTheApplication;
        public SystemLanguage networkConnectionIsRequiredForGameProgress;
        public SystemLanguage pleaseInputUsingMoreThan8CharactersButLessThan12;
        public SystemLanguage pleaseEnterTheSamePasswordInTheTwoFields;
        public SystemLanguage youCanTakeOverAgainAfterHoursSinceTheLastTakeover;
        public SystemLanguage purchaseIsCompletedTheItemHasArrivedAtTheMailBox;
        public SystemLanguage doYouIncreaseYourAffectionWithGems;
        public SystemLanguage theAffectionIncreased;
        public SystemLanguage copyCompletedOnClipboard;
        public SystemLanguage pleaseUseThisCodeOnADifferentTerminal;
        public SystemLanguage youCanNotLogInBecauseItIsAHandedOverAccount;
        public SystemLanguage itIsADifferentPasswordPleaseEnterTheCorrectPassword;
        public SystemLanguage theAppHasANewVersion;
        public SystemLanguage connecting;
        public SystemLanguage errorOrCanceled;
        public SystemLanguage theStoryGreetedTheEnding;
        public SystemLanguage whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset;
        public SystemLanguage itIsAMenuListTapToPage;
        public SystemLanguage itIsProgressOfTheCurrentGame;
        public SystemLanguage pleaseChooseTheNameYouWantToCallInTheStory;
        public SystemLanguage youCanTakeOverGameDataToANewTerminal;
        public SystemLanguage itIsAnExplanationOfCharactersThatAppear;
        public SystemLanguage youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike;
        public SystemLanguage youCanLookBackAtTheImageAcquiredWithHAPPYRouteAtAnyTime;
        public SystemLanguage tapToReadTheDetailedDescriptionOfEachFunction;
        public SystemLanguage pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed;
		public SystemLanguage youCanChangeTheLanguageOfTheGameEvenIfYouChangeTheLanguageAllTheDataIsRetained;
        public SystemLanguage couldNotInitializeStoreInformation;
        public SystemLanguage clickHereForTermsOfService;
        public SystemLanguage clickHereForPrivacyPolicy;
    }

    /// <summary>
    /// Inside this class the nested type hides UnityEngine.SystemLanguage, so outside code names it
    /// SystemTextManager.SystemLanguage to reach this type rather than the engine enum.
    /// </summary>
    [System.Serializable]
    public class SystemLanguage {
        public SystemText en;
        public SystemText fr;
        public SystemText de;
        public SystemText ja;
    }

    /// <summary>
    /// One language's variant: the title getters read title and the text getters read text.
    /// </summary>
    [System.Serializable]
    public class SystemText {
        public string title;
        public string text;
    }

    /// <summary>
    /// Null until InitSystemText runs; shared by every caller through the static field.
    /// </summary>
    public static SystemTextJson systemTextJson;

    public Text targetText;

    /// <summary>
    /// Shows the privacy policy body in the current language, then sets the rect height to the
    /// text's preferred height so all of it is laid out; the width is kept.
    /// </summary>
    void Awake() {
        string str = string.Empty;

        str = GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.privacyPolicy);
        
        targetText.text = str.Replace("\t", string.Empty);

        targetText.rectTransform.sizeDelta = new Vector2(targetText.rectTransform.sizeDelta.x, targetText.preferredHeight);
    }

    void Start () {

    }

    public static void InitSystemText() {
        // Requires a TextAsset at Resources/Json/SystemText; if the load or the as-cast yields
        // null, reading file.text throws.
        TextAsset file = Resources.Load("Json/SystemText") as TextAsset;
        systemTextJson = JsonMapper.ToObject<SystemTextJson>(file.text);
    }

    /// <summary>
    /// Fills placeholders in order, with each array entry replacing the first remaining occurrence
    /// of target. Example: text "A#B#", target "#" and args "x", "y" give "AxB#", then "AxBy".
    /// Target must occur at least as often as there are args, because IndexOf returns -1 otherwise
    /// and Substring throws. Extra occurrences stay as they are, and a replacement containing
    /// target would be matched by the next step.
    /// </summary>
    public static string TextReplace(string text,string target,params string[] strArray) {
        string str = text;
        string firstStr = string.Empty;
        string afterStr = string.Empty;
        for(int i = 0; i < strArray.Length; i++) {
            int index = str.IndexOf(target);
            firstStr = str.Substring(0, index);
            afterStr = str.Substring((index + target.Length), (str.Length-index-target.Length));
            str = firstStr + strArray[i] + afterStr;
        }

        return str;
    }

    /// <summary>
    /// Reads the language from Config: "_en", "_fr" and "_de" pick those variants, and every other
    /// value, including "_ja", falls back to ja. Tabs are removed from the chosen text, and a null
    /// chosen text throws on Replace.
    /// </summary>
    public static string GetSystemTextAutoLanguageSelect(SystemLanguage systenLanguage) {
        string str = string.Empty;
        switch(Config.GetLanguage()) {
            case "_en":
                str = systenLanguage.en.text;
                break;
            case "_fr":
                str = systenLanguage.fr.text;
                break;
            case "_de":
                str = systenLanguage.de.text;
                break;
            default:
                str = systenLanguage.ja.text;
                break;
        }

        return str.Replace("\t", string.Empty);
    }

    /// <summary>
    /// Same language selection as the text getter, returning the title instead.
    /// </summary>
    public static string GetSystemTitleAutoLanguageSelect(SystemLanguage systenLanguage) {
        string str = string.Empty;
        switch(Config.GetLanguage()) {
            case "_en":
                str = systenLanguage.en.title;
                break;
            case "_fr":
                str = systenLanguage.fr.title;
                break;
            case "_de":
                str = systenLanguage.de.title;
                break;
            default:
                str = systenLanguage.ja.title;
                break;
        }

        return str.Replace("\t", string.Empty);
    }

    /// <summary>
    /// Like the automatic getter but with the language code passed in, so a language other than the
    /// configured one can be shown; "_fr" gives the French text.
    /// </summary>
    public static string GetSystemTextLanguageSelect(SystemLanguage systenLanguage,string lang) {
        string str = string.Empty;
        switch(lang) {
            case "_en":
                str = systenLanguage.en.text;
                break;
            case "_fr":
                str = systenLanguage.fr.text;
                break;
            case "_de":
                str = systenLanguage.de.text;
                break;
            default:
                str = systenLanguage.ja.text;
                break;
        }

        return str.Replace("\t", string.Empty);
    }

    /// <summary>
    /// Title counterpart of GetSystemTextLanguageSelect, with the same ja fallback and tab
    /// stripping.
    /// </summary>
    public static string GetSystemTitleLanguageSelect(SystemLanguage systenLanguage, string lang) {
        string str = string.Empty;
        switch(lang) {
            case "_en":
                str = systenLanguage.en.title;
                break;
            case "_fr":
                str = systenLanguage.fr.title;
                break;
            case "_de":
                str = systenLanguage.de.title;
                break;
            default:
                str = systenLanguage.ja.title;
                break;
        }

        return str.Replace("\t", string.Empty);
    }
}
