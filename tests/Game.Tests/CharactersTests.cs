// Characters on screen: face parts following the expression, lip sync, the bust-up viewer, dress-up and
// the preview mode setting read at start.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class CharactersTests : Harness
    {
        public CharactersTests()
        {
            SelectCharacter.selectCharacter = 0;
            ClothPanelOpen.charaIDs = new[] { 0, 1, 2, 3 };
            WebPreViewScript.preViewMode = WebPreViewScript.PreViewMode.BuildIn;
            FileManager.spriteDic.Clear();
            ADVManager.lipSync = true;
            ADVManager.talkobjname = string.Empty;
        }

        // The bust-up viewer with its first character's body and face shown.
        CommonCharacterBustUpShow Viewer()
        {
            Run("scene SelectCharacter");
            return Object.FindObjectOfType<CommonCharacterBustUpShow>();
        }

        static T Live<T>() where T : Component { return Object.FindObjectsOfType<T>().Single(); }

        static string Shown<T>() where T : Component { return Live<T>().GetComponent<Image>().sprite.name; }

        // The store's volume file is read on a worker thread: frames are slowed so that it arrives within the voice.
        static void WaitForMouth(MoveMouse mouse, int range)
        {
            for (int i = 0; i < 250 && mouse.GetMouseRange() != range; i++)
            {
                EngineHost.Step();
                System.Threading.Thread.Sleep(10);
            }
            Assert.Equal(range, mouse.GetMouseRange());
        }

        static int[] Volumes(string text) { return text.Split(',').Select(int.Parse).ToArray(); }

        [Fact]
        public void AFaceSetToAnotherExpressionShowsThatExpressionsParts()
        {
            CommonCharacterBustUpShow viewer = Viewer();
            Assert.Equal("eye0_0", Shown<MoveEye>());
            Assert.Equal("NoneSprite", Shown<ChangeEXTRAParts>());
            Sprite cachedChin = Sprite.Create(null, new Rect(0f, 0f, 0f, 0f), Vector2.zero);
            FileManager.spriteDic["chin1_3"] = cachedChin;

            viewer.ChangeBustUp(1);
            EngineHost.Step(2);

            Assert.Equal(1, Live<ChangeFace>().face_range);
            Assert.Equal(2, Live<ChangeFace>().charaNo);
            Assert.Equal("eye1_0", Shown<MoveEye>());
            Assert.Equal("eyebrow1_0", Shown<ChangeEyebrow>());
            Assert.Equal(new[] { "mouth1_0", "mouth1_1", "mouth1_2" }, Enumerable.Range(0, 3).Select(i => Live<MoveMouse>().RetMouse(i).name));
            Assert.Equal("extra1", Shown<ChangeEXTRAParts>());
            // The chin comes from the shared cache when it holds the name, else from FaceParts/ (then cached).
            Assert.Same(cachedChin, Live<ChangeChin>().RetAgo(3));
            Assert.Equal("chin1_0", Live<ChangeChin>().RetAgo(0).name);
            Assert.Same(Live<ChangeChin>().RetAgo(0), FileManager.spriteDic["chin1_0"]);
        }

        [Fact]
        public void TheEyesGlanceAtRandomAndTheEyebrowsFollow()
        {
            Viewer();
            MoveEye eye = Live<MoveEye>();
            StepUntil(() => eye.GetEyeRange() != 0, 6000);
            int range = eye.GetEyeRange();
            EngineHost.Step();
            Assert.Equal("eye0_" + range, Shown<MoveEye>());
            Assert.Equal("eyebrow0_" + range, Shown<ChangeEyebrow>());
            StepUntil(() => eye.GetEyeRange() == 0, 60);
        }

        [Fact]
        public void ExtraPartsLookUpInThePreviewModesOrder()
        {
            CommonCharacterBustUpShow viewer = Viewer();
            ChangeFace face = Live<ChangeFace>();
            Sprite cached = Sprite.Create(null, new Rect(0f, 0f, 0f, 0f), Vector2.zero);
            FileManager.spriteDic["extra1"] = cached;
            // A downloaded 7x5 image of the part in FileManager's chara folder.
            Directory.CreateDirectory(Path.Combine(DataPath, "chara"));
            File.WriteAllBytes(Path.Combine(DataPath, "chara", "extra1"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 7, 0, 0, 0, 5, 8, 6, 0, 0, 0 });

            // BuildIn: the character's atlas, before the shared cache and ignoring the local file; what it gives is cached.
            face.face_range = 1;
            EngineHost.Step();
            Sprite fromAtlas = Live<ChangeEXTRAParts>().GetComponent<Image>().sprite;
            Assert.NotSame(cached, fromAtlas);
            Assert.Equal(0f, fromAtlas.rect.width);
            Assert.Same(fromAtlas, FileManager.spriteDic["extra1"]);

            // AllServer: only the preview server; with nothing there the part keeps its sprite and nothing is cached.
            WebPreViewScript.preViewMode = WebPreViewScript.PreViewMode.AllServer;
            WebPreViewScript.preViewFileURL = Url;
            face.face_range = 2;
            EngineHost.Step();
            Assert.Same(fromAtlas, Live<ChangeEXTRAParts>().GetComponent<Image>().sprite);
            Assert.False(FileManager.spriteDic.ContainsKey("extra2"));

            // ServerAndLocalAndBuildIn: nothing on the server, so the local file.
            WebPreViewScript.preViewMode = WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn;
            face.face_range = 1;
            EngineHost.Step();
            Assert.Equal(7f, Live<ChangeEXTRAParts>().GetComponent<Image>().sprite.rect.width);

            // LocalAndBuildIn: no local file of this part, so the atlas.
            WebPreViewScript.preViewMode = WebPreViewScript.PreViewMode.LocalAndBuildIn;
            face.face_range = 2;
            EngineHost.Step();
            Assert.Equal("extra2", Live<ChangeEXTRAParts>().GetComponent<Image>().sprite.name);
            Assert.Equal(0f, Live<ChangeEXTRAParts>().GetComponent<Image>().sprite.rect.width);
            FileManager.spriteDic.Remove("extra2");

            // Without an atlas (the parent's name lacks three parts): the shared cache, else FaceParts/.
            WebPreViewScript.preViewMode = WebPreViewScript.PreViewMode.BuildIn;
            GameObject prefab = Resources.Load<GameObject>("chara/chara01_A_face");
            prefab.GetComponentsInChildren<ChangeEXTRAParts>(true)[0].parentObj = new GameObject("chara01");
            FileManager.spriteDic["extra1"] = cached;
            viewer.ChangeBustUp(0);
            EngineHost.Step(2);
            Live<ChangeFace>().face_range = 1;
            EngineHost.Step();
            Assert.Same(cached, Live<ChangeEXTRAParts>().GetComponent<Image>().sprite);
            Live<ChangeFace>().face_range = 2;
            EngineHost.Step();
            Assert.Same(Resources.Load<Sprite>("FaceParts/extra2"), Live<ChangeEXTRAParts>().GetComponent<Image>().sprite);
        }

        [Fact]
        public void TheSpeakersMouthFollowsTheVolumeFileThenRests()
        {
            Viewer();
            MoveMouse mouse = Live<MoveMouse>();
            int[] volumes = Volumes(Resources.Load<TextAsset>("voicecsv/chara01_0001.vol").text);
            AudioManager.Instance.PlayVoiceStart("chara01_0001", "chara01", 0);
            EngineHost.Step();
            for (int i = 0; i < 20; i++)
            {
                // The mouth's image takes the range set the frame before (Update runs before the coroutine).
                int shown = mouse.GetMouseRange();
                EngineHost.Step();
                Assert.Same(mouse.RetMouse(shown), mouse.GetComponent<Image>().sprite);
                Assert.Equal(volumes[(int)(AudioManager.Instance.GetVoiceTime(0) * 60)], mouse.GetMouseRange());
            }

            StepUntil(() => !AudioManager.Instance.GetVoiceisPlay(0), 400);
            EngineHost.Step();
            Assert.Equal(3, mouse.GetMouseRange());
            Assert.Same(mouse.RetMouse(3), mouse.GetComponent<Image>().sprite);
            Assert.Same(Live<ChangeChin>().RetAgo(3), Live<ChangeChin>().GetComponent<Image>().sprite);
        }

        [Fact]
        public void LipSyncRestStates()
        {
            Viewer();
            MoveMouse mouse = Live<MoveMouse>();
            AudioManager audio = AudioManager.Instance;

            // Another character speaking leaves this mouth at its resting 3.
            audio.PlayVoiceStart("chara01_0001", "chara02", 0);
            EngineHost.Step(30);
            Assert.Equal(3, mouse.GetMouseRange());
            audio.StopVoice(0);
            EngineHost.Step();

            // The store's <voice>.vol.csv comes before Resources; a file that ends (with an empty value) before the
            // voice does leaves the mouth as it was, and when the voice stops the mouth rests at 3.
            File.WriteAllText(Path.Combine(DataPath, "chara01_0001.vol.csv"), string.Join(",", Enumerable.Repeat(2, 120)) + ",");
            audio.PlayVoiceStart("chara01_0001", "chara01", 0);
            WaitForMouth(mouse, 2);
            EngineHost.Step(6);
            Assert.Equal(2, mouse.GetMouseRange());
            EngineHost.Step(150);
            audio.StopVoice(0);
            EngineHost.Step(2);
            Assert.Equal(3, mouse.GetMouseRange());

            // A voice with no volume file keeps the mouth as it is while it plays, then rests at 3.
            mouse.mouse_range = 1;
            audio.PlayVoiceStart("chara01_nofile", "chara01", 0);
            EngineHost.Step(30);
            Assert.Equal(1, mouse.GetMouseRange());
            audio.StopVoice(0);
            EngineHost.Step(2);
            Assert.Equal(3, mouse.GetMouseRange());

            // Lip sync switched off mid-voice: the mouth rests at 3.
            audio.PlayVoiceStart("chara01_0001", "chara01", 0);
            WaitForMouth(mouse, 2);
            ADVManager.lipSync = false;
            EngineHost.Step(10);
            Assert.Equal(3, mouse.GetMouseRange());
        }

        [Fact]
        public void TheBustUpViewerWrapsClampsAndHandsTheFaceToTheBody()
        {
            CommonCharacterBustUpShow viewer = Viewer();
            Assert.Equal("chara01_A(Clone)", Live<charatest>().transform.parent.parent.name);
            Run("click Canvas/Prev");
            Assert.Equal("chara03_A(Clone)", Live<charatest>().transform.parent.parent.name);
            Assert.Equal("chara03_A_face(Clone)", Live<ChangeFace>().transform.parent.parent.parent.parent.name);
            Assert.Equal(2, Live<ChangeFace>().face_range);
            Camera camera = Live<CameraTargetTextureUnLoad>().GetComponent<Camera>();
            Assert.Same(Live<charatest>().faceTexture, camera.targetTexture);
            Run("click Canvas/Next");
            Assert.Equal("chara01_A(Clone)", Live<charatest>().transform.parent.parent.name);
            Assert.Null(camera.targetTexture);

            // A face name derived from "chara02_A.prefab" is "chara02_A_face"; a jump past the end is clamped.
            viewer.ChangeBustUp(1);
            EngineHost.Step();
            Assert.Equal("chara02_A_face(Clone)", Live<ChangeFace>().transform.parent.parent.parent.parent.name);
            viewer.ChangeBustUp(7);
            EngineHost.Step();
            Assert.Equal("chara03_A(Clone)", Live<charatest>().transform.parent.parent.name);
            viewer.ChangeBustUp(-4);
            EngineHost.Step();
            Assert.Equal("chara01_A(Clone)", Live<charatest>().transform.parent.parent.name);
        }

        [Fact]
        public void DressUpPicksASlotAndSetsTheCostumeAndPanelsOpenAndCloseAndAutoOpensThePanel()
        {
            Run("scene DressUp");
            const string slots = "RenderCanvas/Title1/Show/ScrollView/Content/GameObject/";
            Run("click " + slots + "Chara1");
            Assert.True(Shown("RenderCanvas/Panel1"));
            Run("click RenderCanvas/Panel1/Cloth2");
            Assert.Equal("四之宮稜平_U_Edit_S", GameObject.Find(slots + "Chara1").GetComponent<Image>().sprite.name);
            Run("click RenderCanvas/Panel1/Close");
            Assert.Null(GameObject.Find("RenderCanvas/Panel1"));
            // Auto opens the panel once the first slot shows the third character.
            Run("click RenderCanvas/Title1/Auto");
            Assert.Null(GameObject.Find("RenderCanvas/Panel"));
            Run("click " + slots + "Chara");
            Run("click RenderCanvas/Panel/Close");
            Run("click RenderCanvas/Title1/CharaChange");
            Run("click RenderCanvas/CharaPanel/ScrollView/Content/ChangeChara2");
            Run("click RenderCanvas/CharaPanel/Close");
            Run("click RenderCanvas/Title1/Auto");
            Assert.True(Shown("RenderCanvas/Panel"));
        }

        [Fact]
        public void ACharacterChosenForASlotOpensItsCostumes()
        {
            Run("scene DressUp");
            const string slots = "RenderCanvas/Title1/Show/ScrollView/Content/GameObject/";
            Run("click " + slots + "Chara2");
            Run("click RenderCanvas/Panel2/Close");
            Run("click RenderCanvas/Title1/CharaChange");
            Run("click RenderCanvas/CharaPanel/ScrollView/Content/ChangeChara3");
            Assert.Equal("ChangeChara3", GameObject.Find(slots + "Chara2").GetComponent<Image>().sprite.name);
            Assert.Equal(3, ClothPanelOpen.charaIDs[2]);
            Run("click RenderCanvas/CharaPanel/Close");
            Assert.Null(GameObject.Find("RenderCanvas/CharaPanel"));

            Run("click " + slots + "Chara2");
            Assert.True(Shown("RenderCanvas/Panel3"));
            Assert.Null(GameObject.Find("RenderCanvas/Panel2"));
            Run("click RenderCanvas/Panel3/Cloth7");
            Assert.Equal("四之宮蒼_School_Edit_S", GameObject.Find(slots + "Chara2").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void TheGameReadsThePreviewModeAtStart()
        {
            WebPreViewScript.preViewMode = WebPreViewScript.PreViewMode.AllServer;
            WebPreViewScript.preViewFileURL = string.Empty;
            Boot();
            Assert.Equal(WebPreViewScript.PreViewMode.BuildIn, WebPreViewScript.preViewMode);
            Assert.Equal("http://127.0.0.1/", WebPreViewScript.preViewFileURL);
        }
    }
}
