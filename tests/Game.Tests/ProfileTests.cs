// Profile and settings: the name change, the kana pad, the data transfer password, the menu, help and the
// settings screen, driven as the player does (buttons, pad presses) against the story server stand-in.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// The constructor resets the static state that these screens read, so a value left over from
    /// one test does not change how another starts.
    /// </summary>
    public class ProfileTests : StoryUserHarness
    {
        public ProfileTests()
        {
            // The pad tests rely on this name: it fills all four slots, one Cross leaves the first
            // three kana, and Triangle restores it.
            NameInput.name = "らんたん";
            // With advReturn false, the name change stays on ChangeName;
            // OpenedFromTheStoryTheNameChangeGoesBackThroughStopover sets it true to take the
            // return path instead.
            ADVManager.advReturn = false;
            ADVManager.playername = string.Empty;
            ADVManager.playerlastnames = string.Empty;
            // These Config flags are static, and changeParam is what the settings tests assert, so
            // they start cleared.
            Config.upDateStop = false;
            Config.changeParam = false;
            Config.initConfig = false;
            AudioManager.sysvoiceCharaNo = 0;
        }

        static SystemTextManager.SystemTextItem_ETC etc => SystemTextManager.systemTextJson.etc;

        // Types into the input field as the Player's type command does, which lets 2 frames pass.
        void Type(string path, string text) => Assert.StartsWith("typed into", Run("type " + path + " " + text));

        /// <summary>
        /// GameObject.Find returns null for an inactive object, so the button must be active when
        /// this is called.
        /// </summary>
        static bool Interactable(string path) => GameObject.Find(path).GetComponent<Button>().interactable;

        [Fact]
        public void ANameChangedOnTheScreenIsSavedAndSeenInTheStatus()
        {
            // The name is saved on the server and the status is fetched again, so that ChangeName
            // opens with its fields filled.
            Call("user/name/save", token, "firstName", "Ren", "lastName", "Aoi");
            PostAndWait("user/status");
            Run("scene ChangeName");
            Assert.Equal("Aoi", GameObject.Find("Canvas/NameInput_InputField/LastName").GetComponent<InputField>().text);
            Assert.Equal("Ren", GameObject.Find("Canvas/NameInput_InputField/FirstName").GetComponent<InputField>().text);
            // Enter stays off while the fields still hold the saved name.
            Assert.False(Interactable("Canvas/NameInput_InputField/Enter"));

            Type("Canvas/NameInput_InputField/FirstName", "");
            Type("Canvas/NameInput_InputField/LastName", "Mori");
            // An empty first name keeps Enter off even though the last name changed.
            Assert.False(Interactable("Canvas/NameInput_InputField/Enter"));
            Type("Canvas/NameInput_InputField/FirstName", "Kai");
            Assert.True(Interactable("Canvas/NameInput_InputField/Enter"));

            Run("click Canvas/NameInput_InputField/Enter");
            // The completion dialog is answered, and the screen stays on ChangeName.
            Assert.Equal(Etc(etc.nameChangeCompleted), Answer("OK", "OK"));
            Assert.Equal("ChangeName", Active);
            PostAndWait("user/status");
            Assert.Equal("Kai", NBPTMainSystem.userStatus.firstName);
            Assert.Equal("Mori", NBPTMainSystem.userStatus.lastName);
        }

        [Fact]
        public void OpenedFromTheStoryTheNameChangeGoesBackThroughStopover()
        {
            ADVManager.advReturn = true;
            PostAndWait("user/status");
            Run("scene ChangeName");
            Type("Canvas/NameInput_InputField/LastName", "Mori");
            Type("Canvas/NameInput_InputField/FirstName", "Kai");
            Run("click Canvas/NameInput_InputField/Enter");
            Answer("OK", "OK");
            // After OK, the story return path ends in Main rather than ChangeName, and the server
            // record holds the new name.
            StepUntil(() => Active == "Main", 3000);
            Assert.Equal("Kai", (string)User["firstName"]);
        }

        // Opens the candidate window of the cell under the cursor, moves right n times and takes that character.
        void Pick(int right)
        {
            // Each press is followed by 12 frames before the next one is sent.
            Run("press Circle");
            Run("frames 12");
            for (int i = 0; i < right; i++)
            {
                Run("press Dright");
                Run("frames 12");
            }
            Run("press Circle");
            Run("frames 12");
        }

        void Pad(string press, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Run("press " + press);
                Run("frames 12");
            }
        }

        /// <summary>
        /// Empty slots add nothing, so a cleared name reads as "".
        /// </summary>
        static string Slots => string.Concat(Enumerable.Range(0, 4).Select(i => Text("Canvas/NameInput/text" + i)));

        [Fact]
        public void AFourKanaNameEnteredWithThePadIsConfirmedAndKept()
        {
            Run("scene NameInput");
            // Four Crosses delete the four preset kana.
            Pad("Cross", 4);
            Assert.Equal("", Slots);
            // The あ cell's window starts on ぁ, so one step right takes あ. On the next cells the
            // first candidate is the kana itself, so Pick(0) gives か, さ and た.
            Pick(1);
            Pad("Ddown");
            Pick(0);
            Pad("Ddown");
            Pick(0);
            Pad("Ddown");
            Pick(0);
            Assert.Equal("あかさた", Slots);

            // Start asks for confirmation, and YES stores the name as playername and moves on to
            // RouteSelect.
            Pad("Start");
            Answer("YESNO", "YES");
            Assert.Equal("あかさた", ADVManager.playername);
            StepUntil(() => Active == "RouteSelect", 3000);
        }

        [Fact]
        public void TheCandidateWindowListsTheCellsShiftJisCharactersAndScrolls()
        {
            Run("scene NameInput");
            // One Cross leaves らんた. Circle then opens the window on the あ cell, where the cursor
            // starts.
            Pad("Cross");
            Pad("Circle");
            string[] lines = NameInputText().Split('\n');
            // Hiragana and katakana of あ first, padded to 13, then the kanji read あ from 0x889F on, 13 a line.
            Assert.Equal("<color=#FFFFFF>ぁ</color>あァア" + new string('　', 9), lines[0]);
            Assert.Equal("亜唖娃阿哀愛挨姶逢葵茜穐悪", lines[1]);
            // Closes the window without taking a character, so the fourth slot stays empty.
            Pad("Cross");

            // か has more lines than the five shown: down past the last row scrolls one line.
            Pad("Ddown");
            Pad("Circle");
            string[] before = NameInputText().Split('\n');
            // From the top row, four presses reach the fifth shown row and the fifth press
            // scrolls. The old second line becomes the first, and the cursor ends on the last
            // shown line.
            Pad("Ddown", 5);
            string[] after = NameInputText().Split('\n');
            Assert.Equal(before[1], after[0]);
            // The highlighted character is the one that Circle will take.
            string picked = System.Text.RegularExpressions.Regex.Match(after[4], "^<color=#FFFFFF>(.)</color>").Groups[1].Value;
            Assert.NotEqual("", picked);
            Pad("Circle");
            Assert.Equal("らんた" + picked, Slots);
        }

        static string NameInputText() => Text("Canvas/NameInput/SelectName/Text");

        [Fact]
        public void APadNameStopsAtFourCharactersAndTriangleResetsIt()
        {
            Run("scene NameInput");
            Assert.Equal("らんたん", Slots);
            // With all four slots full, Circle plays the error sound and the window does not open.
            Run("press Circle");
            Assert.True(SysSE("sysse_error"));
            Run("frames 5");
            Assert.False(Shown("Canvas/NameInput/SelectName"));

            Pad("Cross", 2);
            Assert.Equal("らん", Slots);
            // After two deletions, the underbar marks the third slot as the next to fill.
            Assert.True(Shown("Canvas/NameInput/underbar2"));
            // Triangle restores the name held in NameInput.name and removes the underbar.
            Pad("Triangle");
            Assert.Equal("らんたん", Slots);
            Assert.False(Shown("Canvas/NameInput/underbar3"));
        }

        [Fact]
        public void CrossOnAnEmptyNameAsksToGoBackToTheTitle()
        {
            Run("scene NameInput");
            // Four Crosses empty the name, and the fifth asks whether to go back to the title.
            Pad("Cross", 5);
            Answer("YESNO", "NO");
            Assert.Equal("NameInput", Active);
            Pad("Cross");
            Answer("YESNO", "YES");
            StepUntil(() => Active == "Title", 3000);
            // Leaving for the title does not change the stored name.
            Assert.Equal("らんたん", NameInput.name);
        }

        [Fact]
        public void ATransferPasswordIsMadeAndItsCodeShownAgainAfterThePasswordIsReentered()
        {
            // Stores the code in PlayerPrefs under the key the transfer screen reads.
            PlayerPrefs.SetString("nbpt_transfer_code", (string)User["transferCode"]);
            Run("scene DateTransfer");
            // Confirming is not offered until a password has been made.
            Assert.False(Shown("Canvas/ConfirmCode"));
            Run("click Canvas/CreateCode");
            Type("Canvas/CreateCodeCanvas/Password", "secret123");
            Type("Canvas/CreateCodeCanvas/Retype", "secret123");
            Run("click Canvas/CreateCodeCanvas/Decide");
            StepUntil(() => Shown("Canvas/CreatedCodeCanvas"), 3000);
            Assert.Equal((string)User["transferCode"], Text("Canvas/CreatedCodeCanvas/Code"));
            Assert.Equal("secret123", Text("Canvas/CreatedCodeCanvas/Password"));
            Assert.Equal("secret123", (string)User["transferPassword"]);

            Run("click Canvas/CreatedCodeCanvas/Close");
            // Once a password exists, CreateCode hides and ConfirmCode takes its place.
            Assert.False(Shown("Canvas/CreateCode"));
            Run("click Canvas/ConfirmCode");
            // A password one character off is refused with the error dialog, which has to be
            // answered before trying again.
            Type("Canvas/ConfirmCodeCanvas/Password", "secret124");
            Run("click Canvas/ConfirmCodeCanvas/Decide");
            Assert.Equal(Etc(etc.itIsADifferentPasswordPleaseEnterTheCorrectPassword), DialogText("OK"));
            Answer("OK", "OK");
            Type("Canvas/ConfirmCodeCanvas/Password", "secret123");
            Run("click Canvas/ConfirmCodeCanvas/Decide");
            Assert.Equal((string)User["transferCode"], Text("Canvas/CreatedCodeCanvas/Code"));

            Run("click Canvas/CreatedCodeCanvas/Copy");
            Assert.Equal((string)User["transferCode"], UniClipboard.GetText());
            Assert.Equal(Etc(etc.copyCompletedOnClipboard), DialogText("OK"));
        }

        [Theory]
        [InlineData("secret123", "secret124", "pleaseEnterTheSamePasswordInTheTwoFields")]
        [InlineData("secret1", "secret1", "pleaseInputUsingMoreThan8CharactersButLessThan12")]
        public void AnUnequalOrWronglySizedPasswordIsRefusedAndNotSent(string password, string retype, string message)
        {
            Run("scene DateTransfer");
            Run("click Canvas/CreateCode");
            Type("Canvas/CreateCodeCanvas/Password", password);
            Type("Canvas/CreateCodeCanvas/Retype", retype);
            Run("click Canvas/CreateCodeCanvas/Decide");
            // Reads the message field of etc named in the data row by reflection, so one test
            // covers both refusals.
            var text = (SystemTextManager.SystemLanguage)typeof(SystemTextManager.SystemTextItem_ETC).GetField(message).GetValue(etc);
            Assert.Equal(Etc(text), DialogText("OK"));
            // The refusal happens before any request: the server holds no password and none is
            // stored locally.
            Assert.Null(User["transferPassword"]);
            Assert.False(PlayerPrefs.HasKey("nbpt_transfer_password"));
            Assert.True(Shown("Canvas/CreateCodeCanvas"));
        }

        [Fact]
        public void TheSupportMailCarriesTheDeviceDetailsUserIdAndVersion()
        {
            PlayerPrefs.SetInt("nbpt_user_id", (int)User["userID"]);
            Run("scene Menu");
            var output = new StringWriter();
            var console = System.Console.Out;
            // Console output is captured only for the two clicks, because the opened links show up
            // there as lines starting with "OpenURL ".
            System.Console.SetOut(output);
            try { Run("click Canvas/Menu/Mail"); Run("click Canvas/Menu/Inquiry"); }
            finally { System.Console.SetOut(console); }
            // Eight is the length of "OpenURL ", so only the link is kept, in the order the clicks
            // opened them.
            string[] urls = output.ToString().Split('\n').Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8).Trim()).ToArray();

            Assert.StartsWith("mailto:support@app-support.example?subject=" + System.Uri.EscapeDataString(etc.mailerRequestTitle.en.text) + "&body=", urls[0]);
            // Six is the length of "&body="; the rest of the link is unescaped back into the mail
            // text.
            string body = System.Uri.UnescapeDataString(urls[0].Substring(urls[0].IndexOf("&body=") + 6));
            Assert.StartsWith("\n\n" + etc.mailerRequestCAUTION.en.text + "\nAPP_Name : " + etc.appName.en.text + "\n", body);
            Assert.Contains("UserID   : " + User["userID"] + "\n", body);
            Assert.Contains("Device   : " + SystemInfo.deviceModel + "\n", body);
            Assert.Contains("Ver      : 1.0.0\n", body);
            Assert.Equal("http://company.example/inquiry/", urls[1]);
        }

        [Fact]
        public void ClearingTheCacheDeletesItsFilesAndTimestampsThenDownloadsAgain()
        {
            string cache = Path.Combine(Application.persistentDataPath, "Cache");
            Directory.CreateDirectory(Path.Combine(cache, "bg"));
            File.WriteAllText(Path.Combine(cache, "bg", "bg_01"), "x");
            // Timestamps are set for four languages so the test can check that Clear Cache removes
            // each one.
            foreach (string lang in new[] { "ja", "en", "de", "fr" }) PlayerPrefs.SetInt("nbpt_timestamp_" + lang, 1);
            Run("scene Menu");
            Run("click Canvas/Menu/ClearCache");
            // Answering NO leaves the cache folder in place.
            Answer("YESNO", "NO");
            Assert.True(Directory.Exists(cache));

            Run("click Canvas/Menu/ClearCache");
            Answer("YESNO", "YES");
            // Answering YES deletes the folder and every timestamp key, then goes to
            // DownloadAssets.
            StepUntil(() => Active == "DownloadAssets", 600);
            Assert.False(Directory.Exists(cache));
            Assert.False(new[] { "ja", "en", "de", "fr" }.Any(lang => PlayerPrefs.HasKey("nbpt_timestamp_" + lang)));

            // Cleared again with no cache folder.
            Run("scene Menu");
            // The second pass checks that Clear Cache still works and still removes the timestamp
            // when there is no folder to delete.
            if (Directory.Exists(cache)) Directory.Delete(cache, true);
            PlayerPrefs.SetInt("nbpt_timestamp_en", 1);
            Run("click Canvas/Menu/ClearCache");
            Answer("YESNO", "YES");
            StepUntil(() => Active == "DownloadAssets", 600);
            Assert.False(PlayerPrefs.HasKey("nbpt_timestamp_en"));
        }

        [Fact]
        public void HelpShowsTopicsTheirTextAndTheTermsPrivacyLink()
        {
            var help = SystemTextManager.systemTextJson.help;
            Run("scene Help");
            // A topic button is labelled with the topic's title.
            Assert.Equal(help.gem.en.title, Text("Canvas/HelpManager/gem/Text"));
            Assert.False(Shown("Canvas/PopUp"));

            Run("click Canvas/HelpManager/gem");
            Assert.Equal(help.gem.en.title, Text("Canvas/PopUp/ScrollView/Content/Title"));
            Assert.Equal(help.gem.en.text, Text("Canvas/PopUp/ScrollView/Content/Text"));
            // Only some topics have a link; the gem topic has none.
            Assert.False(Shown("Canvas/PopUp/LinkLayer"));

            Run("click Canvas/HelpManager/termsOfService");
            Assert.Equal(help.termsOfService.en.text, Text("Canvas/PopUp/ScrollView/Content/Text"));
            // The terms topic links to the privacy policy, and the privacy policy links back to
            // the terms.
            Run("click Canvas/PopUp/LinkLayer/Link");
            Assert.Equal(help.privacyPolicy.en.title, Text("Canvas/PopUp/ScrollView/Content/Title"));
            Run("click Canvas/PopUp/LinkLayer/Link");
            Assert.Equal(help.termsOfService.en.title, Text("Canvas/PopUp/ScrollView/Content/Title"));
        }

        [Fact]
        public void AHelpTextOf14000CharactersOrMoreIsSplitAtTheLastLineBreakBeforeIt()
        {
            var story = SystemTextManager.systemTextJson.help.story.en;
            string kept = story.text;
            // The text is 13949 + 1 + 6050 = 20000 characters long. Its last line break before
            // 14000 is at index 13949, so Text gets the a's and Text2 starts at that break.
            story.text = new string('a', 13949) + "\n" + new string('b', 6050);
            try
            {
                Run("scene Help");
                Run("click Canvas/HelpManager/story");
                Assert.Equal(new string('a', 13949), Text("Canvas/PopUp/ScrollView/Content/Text"));
                Assert.Equal("\n" + new string('b', 6050), Text("Canvas/PopUp/ScrollView/Content/Text2"));
            }
            finally { story.text = kept; }
        }

        static float Db(string group)
        {
            // The mixer holds the level in decibels.
            AudioManager.Mixer.GetFloat(group, out float db);
            return db;
        }

        /// <summary>
        /// Turns decibels into a linear level: 0 dB gives 1 and -80 dB gives 0.0001.
        /// </summary>
        static float Linear(string group) => Mathf.Pow(10f, Db(group) / 20f);

        void Settings()
        {
            // Both groups start at 0 dB, a linear level of 1, so every step is measured from the
            // top.
            AudioManager.Mixer.SetFloat("BGMVolume", 0f);
            AudioManager.Mixer.SetFloat("SEVolume", 0f);
            ADVManager.messageSpeed = 0.8f;
            ADVManager.forceskip = false;
            Run("scene Config");
        }

        [Fact]
        public void SettingsAreSteppedSavedDiscardedAndReset()
        {
            Settings();
            Pad("Dleft", 2);
            // Two steps down from 1 give 0.6, so each press moves 0.2.
            Assert.Equal(0.6f, Linear("BGMVolume"), 3);
            Assert.True(Config.changeParam);
            Pad("Circle");
            Answer("YESNO", "YES");
            // Saving with YES clears the change flag.
            Assert.False(Config.changeParam);

            // The next rows: SE down a step, then the skip mode on (left turns it on).
            Pad("Ddown");
            Pad("Dleft");
            Pad("Ddown", 6);
            Pad("Dleft");
            Assert.True(ADVManager.forceskip);
            Assert.Equal(0.8f, Linear("SEVolume"), 3);
            // Cross asks whether to throw the changes away. NO keeps them, and YES puts the skip
            // mode and SE back while the BGM level saved earlier stays at 0.6.
            Pad("Cross");
            Answer("YESNO", "NO");
            Assert.True(ADVManager.forceskip);
            Pad("Cross");
            Answer("YESNO", "YES");
            Assert.False(ADVManager.forceskip);
            Assert.Equal(1f, Linear("SEVolume"), 3);
            Assert.Equal(0.6f, Linear("BGMVolume"), 3);
            StepUntil(() => Active == "Menu", 600);

            Run("scene Config");
            // Triangle with YES loads the default values; they are not saved yet, so the change
            // flag is raised.
            Pad("Triangle");
            Answer("YESNO", "YES");
            Assert.Equal(0.8f, Linear("BGMVolume"), 3);
            Assert.Equal(0f, Db("ETCVolume"));
            Assert.Equal(0.8f, ADVManager.messageTransparent);
            Assert.True(Config.changeParam);
        }

        [Fact]
        public void TheSettingsTakeInputAgainWhenOpenedAfterACrossWithNoChange()
        {
            Settings();
            // Leaving with Cross and no change goes straight to Menu without a dialog.
            Pad("Cross");
            StepUntil(() => Active == "Menu", 600);
            Run("scene Config");
            Pad("Dleft");
            Assert.True(Config.changeParam);
        }

        [Fact]
        public void ASettingsStepIsClampedAtBothEndsAndOnlyARealChangeCounts()
        {
            Settings();
            Pad("Dright");
            // At 0 dB the level is already at the top, so a step up changes nothing and does not
            // raise the flag.
            Assert.Equal(0f, Db("BGMVolume"));
            Assert.False(Config.changeParam);
            Pad("Circle");
            // Saving with nothing changed plays the error sound and opens no dialog.
            Assert.True(SysSE("sysse_error"));
            Assert.False(FileManager.myDialog.GetShowDialog());

            Pad("Dleft", 6);
            // Five steps of 0.2 bring the level from 1 to 0, which is -80 dB; the sixth is
            // clamped.
            Assert.Equal(-80f, Db("BGMVolume"), 3);
            Assert.True(Config.changeParam);
            Pad("Ddown", 3);
            Pad("Dright", 2);
            // Two steps up from 0.8 on the message speed row end at 1, where it stays.
            Assert.Equal(1f, ADVManager.messageSpeed, 3);
        }

        [Fact]
        public void TheSystemVoiceCharacterWrapsAround()
        {
            Settings();
            Pad("Ddown", 9);
            Pad("Dleft");
            // One step left from character 0 wraps to sysvoiceCharaMax, and one step right from
            // there wraps back to 0.
            Assert.Equal(AudioManager.sysvoiceCharaMax, AudioManager.sysvoiceCharaNo);
            Pad("Dright");
            Assert.Equal(0, AudioManager.sysvoiceCharaNo);
        }
    }
}
