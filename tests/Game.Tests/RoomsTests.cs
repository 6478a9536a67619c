// The rooms: the music room's tracks, pages and play modes, the movie room, the opening movie and buying
// gems through the billing stand-in (unpaid unless a test's own call makes it pay).
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// The constructor resets static state that outlives a test: the unlock dictionaries, the movie
    /// room's return focus, the skip flag and the purchase-init flag. Each test starts from nothing
    /// unlocked and no movie to return to.
    /// </summary>
    public class RoomsTests : StoryUserHarness
    {
        public RoomsTests()
        {
            ADVManager.AlreadyRead_BGM.Clear();
            ADVManager.AlreadyRead_Movie.Clear();
            // A returnfocus of -1 is the value the movie test expects again after coming back to
            // the room, that is, no pending focus.
            MovieRoom.returnfocus = -1;
            Movie.canskip = true;
            NBPTMainSystem.isIAPInitialize = false;
        }

        /// <summary>
        /// Bgm is the first AudioSource on the AudioManager instance; every music assertion reads
        /// clip, isPlaying, time and loop from it.
        /// </summary>
        static AudioSource Bgm => AudioManager.Instance.GetComponents<AudioSource>()[0];

        void Unlock(params string[] tracks)
        {
            // Each name is marked heard by writing 1 into AlreadyRead_BGM through the "set"
            // command, the same state the music room reads to decide which tracks are unlocked.
            foreach (string track in tracks) Run("set ADVManager.AlreadyRead_BGM[" + track + "] 1");
        }

        [Fact]
        public void AnUnlockedTrackPlaysAndPausesALockedOneGivesTheErrorSound()
        {
            Unlock("BGM_01", "BGM_06");
            Run("scene MusicRoom");
            // Track 2 is not unlocked, so its label is the placeholder rather than a title.
            Assert.Equal("Track 1", Text("Canvas/MusicRoom/Page1/Track1/Text"));
            Assert.Equal("？？？", Text("Canvas/MusicRoom/Page1/Track2/Text"));

            Run("click Canvas/MusicRoom/Page1/Track1");
            Assert.True(Bgm.isPlaying);
            Assert.Equal("bgm_01", Bgm.clip.name);
            Assert.Equal("Track 1", Text("Canvas/MusicRoom/PlayingTitle"));
            // While a track plays, the room's CommonUI component is disabled.
            Assert.False(GameObject.Find("Canvas/MusicRoom").GetComponent<CommonUI>().enabled);

            // A second click on the playing track pauses it: time stays above 0, so it is not a
            // stop. A third click resumes.
            Run("click Canvas/MusicRoom/Page1/Track1");
            Assert.False(Bgm.isPlaying);
            Assert.True(Bgm.time > 0f);
            Run("click Canvas/MusicRoom/Page1/Track1");
            Assert.True(Bgm.isPlaying);

            // Clicking a locked track only plays the error sound; the current track and title are
            // untouched.
            Run("click Canvas/MusicRoom/Page1/Track2");
            Assert.True(SysSE("sysse_error"));
            Assert.Equal("bgm_01", Bgm.clip.name);
            Assert.Equal("Track 1", Text("Canvas/MusicRoom/PlayingTitle"));

            // Pages by the shoulder buttons, wrapping; Cross stops the music.
            Run("press Left Shoulder");
            // Left Shoulder from Page1 lands on Page2, which is the wrap the comment describes,
            // and Page1 is hidden.
            Assert.Equal("Track 6", Text("Canvas/MusicRoom/Page2/Track6/Text"));
            Assert.False(Shown("Canvas/MusicRoom/Page1"));
            Run("press Cross");
            // Stopping is checked only after two frames, so the test does not rely on Cross
            // stopping the music in the same frame.
            Run("frames 2");
            Assert.False(Bgm.isPlaying);
            Assert.Equal("", Text("Canvas/MusicRoom/PlayingTitle"));
        }

        [Fact]
        public void ThroughPlayAdvancesPastLockedTracksAndStopsWhenAllWerePlayed()
        {
            // With tracks 1, 3 and 4 unlocked, one Square press selects through play. It goes 1 to
            // 3, skipping locked 2, then 4, then stops because no unlocked track follows.
            Unlock("BGM_01", "BGM_03", "BGM_04");
            Run("scene MusicRoom");
            Run("click Canvas/MusicRoom/Page1/Track1");
            Run("press Square");
            StepUntil(() => Bgm.clip.name == "bgm_03", 400);
            Assert.Equal("Track 3", Text("Canvas/MusicRoom/PlayingTitle"));
            StepUntil(() => Bgm.clip.name == "bgm_04", 400);
            StepUntil(() => !Bgm.isPlaying, 400);
            // Five extra frames confirm that playback stays stopped and the title clears, rather
            // than catching a gap between tracks.
            Run("frames 5");
            Assert.False(Bgm.isPlaying);
            Assert.Equal("", Text("Canvas/MusicRoom/PlayingTitle"));
        }

        [Fact]
        public void ThePlayModesCycleWithSquareLoopingTheTrackInModeTwoAndShufflingInThree()
        {
            Unlock("BGM_01", "BGM_02", "BGM_05");
            Run("scene MusicRoom");
            Run("click Canvas/MusicRoom/Page1/Track1");
            // Two Square presses reach the mode that loops. After 320 frames the same clip is
            // still playing with loop set.
            Run("press Square");
            Run("press Square");
            Assert.True(Bgm.loop);
            Run("frames 320");
            Assert.True(Bgm.isPlaying);
            Assert.Equal("bgm_01", Bgm.clip.name);

            // A third press reaches shuffle and turns loop off. The two clips after bgm_01 are
            // sorted before comparing, because shuffle order is random; the expected pair is the
            // other unlocked tracks, 2 and 5.
            Run("press Square");
            Assert.False(Bgm.loop);
            // Shuffle plays the other unlocked tracks, each once, then stops.
            StepUntil(() => Bgm.clip.name != "bgm_01", 400);
            string second = Bgm.clip.name;
            StepUntil(() => Bgm.clip.name != second, 400);
            Assert.Equal(new[] { "bgm_02", "bgm_05" }, new[] { second, Bgm.clip.name }.OrderBy(n => n));
            StepUntil(() => !Bgm.isPlaying, 400);
            // A fourth press cycles on from shuffle, and loop stays off in that mode too.
            Run("press Square");
            Assert.False(Bgm.loop);
        }

        [Fact]
        public void ASeenMovieIsTheOnePlayedAndReturnsToTheRoomWithItsButtonFocused()
        {
            // Only movie_02 is marked seen, so the count is "1". Movie1's sprite serves as the
            // unseen image for the comparisons. Extra's sprite differs from it even though nothing
            // else was seen.
            Run("set ADVManager.AlreadyRead_Movie[movie_02] 1");
            Run("scene MovieRoom");
            Assert.Equal("1", Text("Canvas/MovieRoom/SeenCount"));
            var noImage = GameObject.Find("Canvas/MovieRoom/Movie1").GetComponent<Image>().sprite;
            Assert.NotEqual(noImage, GameObject.Find("Canvas/MovieRoom/Movie2").GetComponent<Image>().sprite);
            Assert.Equal(noImage, GameObject.Find("Canvas/MovieRoom/Movie3").GetComponent<Image>().sprite);
            Assert.NotEqual(noImage, GameObject.Find("Canvas/MovieRoom/Extra").GetComponent<Image>().sprite);

            // An unseen movie gives the error sound and the scene does not change.
            Run("click Canvas/MovieRoom/Movie1");
            Assert.True(SysSE("sysse_error"));
            Assert.Equal("MovieRoom", Active);

            // The chosen movie is the one played.
            var output = new System.IO.StringWriter();
            // Console output is captured because the full-screen play call shows up only as a
            // console line. The finally restores the original writer even if stepping throws.
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try { Run("click Canvas/MovieRoom/Movie2"); StepUntil(() => Active == "Movie", 120); Run("frames 1"); }
            finally { System.Console.SetOut(console); }
            Assert.Contains("PlayFullScreenMovie movie_02.mp4", output.ToString());
            Assert.True(Movie.moviePlayerMode);
            // On return to MovieRoom, Movie2 has focus again, returnfocus is back to -1 and player
            // mode is off.
            StepUntil(() => Active == "MovieRoom", 120);
            Run("frames 2");
            Assert.Equal("Movie2", EventSystem.current.currentSelectedGameObject.name);
            Assert.Equal(-1, MovieRoom.returnfocus);
            Assert.False(Movie.moviePlayerMode);
        }

        [Fact]
        public void TheOpeningStopsTheAudioPlaysTheMovieThenGoesOnAndCrossSkipsWhenAllowed()
        {
            // Music is started first so the test can show the opening stops it. The sceneLoaded
            // handler changes CommonLogo.movie as Logo loads, before the movie is requested, so
            // the played file name proves the logo's setting is used.
            AudioManager.Instance.PlayBGMStart("bgm_01", false, true, true);
            // The movie the logo is set up with is the one played.
            SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Logo") Object.FindObjectOfType<CommonLogo>().movie = "logo_02.mp4"; };
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try { Run("scene Logo"); Run("frames 1"); }
            finally { System.Console.SetOut(console); }
            Assert.Contains("PlayFullScreenMovie logo_02.mp4", output.ToString());
            Assert.Equal("Movie", Active);
            Assert.False(Bgm.isPlaying);
            // Once the movie ends, the flow goes on to Top by itself.
            StepUntil(() => Active == "Top", 120);

            // With canskip false, Cross leaves the Movie scene active; with it true, Cross goes
            // straight to Top.
            Movie.canskip = false;
            Run("scene Movie");
            Run("press Cross");
            Assert.Equal("Movie", Active);
            Movie.canskip = true;
            Run("press Cross");
            Assert.Equal("Top", Active);
        }

        // The header's gem button with the gem shop prefab, as the store items are known after storeitem/get.
        void OpenGemShop()
        {
            // The status and store item requests run before the Story scene so the shop has its
            // items. The header's prefab is set by hand before ShowPurchaseGems is called.
            PostAndWait("user/status");
            PostAndWait("storeitem/get");
            Run("scene Story");
            HeaderManager.headerObj.GetComponent<HeaderManager>().PurchaseGemsPrefab = Resources.Load<GameObject>("Prefab/PurchaseGems");
            Run("call HeaderManager.ShowPurchaseGems");
        }

        static string[] Rows(string part)
        {
            // Rows returns one string per child of PurchaseGems/Content, read from that row's
            // child named by part, such as "Title" or "Price", in child order.
            var rows = GameObject.Find("PurchaseGems/Content").transform;
            return Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).Find(part).GetComponent<Text>().text).ToArray();
        }

        [Fact]
        public void APurchaseEndsUnpaidWithTheNotifyShownMeanwhile()
        {
            OpenGemShop();
            Assert.Equal(SystemTextManager.systemTextJson.etc.LetsPurchaseGems.en.text, Text("PurchaseGems/Header"));
            // Two store items give two rows; the first row's product ID is gem_pack_10.
            Assert.Equal(new[] { "ダイヤ1個", "ダイヤ2個" }, Rows("Title"));
            Assert.Equal(new[] { "¥120", "¥240" }, Rows("Price"));
            Assert.Equal("gem_pack_10", PurchaseManager.purchaseItems[0].productID);

            // Clicking the first row shows the NOTIFY dialog while the purchase runs. Without
            // payment it ends as failed, not processed, and NOTIFY is replaced by an OK dialog
            // with the error-or-canceled text.
            Run("click PurchaseGems/Content/item(Clone)");
            Assert.Equal("通信中です", DialogText("NOTIFY"));
            StepUntil(() => PurchaseManager.isPurchaseFailed, 120);
            Assert.False(PurchaseManager.isProcessPurchase);
            WaitDialog("OK", 120);
            Assert.False(Shown(DialogPath + "NOTIFY"));
            Assert.Equal(SystemTextManager.systemTextJson.etc.errorOrCanceled.en.text, DialogText("OK"));
        }

        [Fact]
        public void APurchasePaidThroughTheTestsOwnCallCompletes()
        {
            OpenGemShop();
            // StandInPays is static, so the finally turns it off and clears StandInPending,
            // keeping later tests unpaid.
            UnityPurchasing.StandInPays = true;
            try
            {
                Run("click PurchaseGems/Content/item(Clone)");
                // A paid purchase sets isProcessPurchase, leaves isPurchaseFailed false, leaves
                // nothing in StandInPending and ends with the arrived-at-mailbox dialog.
                StepUntil(() => PurchaseManager.isProcessPurchase, 120);
                Assert.False(PurchaseManager.isPurchaseFailed);
                Assert.Empty(UnityPurchasing.StandInPending);
                Assert.Equal(SystemTextManager.systemTextJson.etc.purchaseIsCompletedTheItemHasArrivedAtTheMailBox.en.text, WaitDialog("OK", 120));
            }
            finally
            {
                UnityPurchasing.StandInPays = false;
                UnityPurchasing.StandInPending.Clear();
            }
        }
    }
}
