// The Player's table for the characters on screen: the `chara/` body and face prefabs (the face with
// ChangeFace and its parts under Canvas/chara/base/face, a camera drawing it; the body with charatest at base/face),
// "SelectCharacter" with the bust-up viewer (and the "ADVManager" object every face's mouth looks up), and the
// dress-up screen "DressUp" (RenderCanvas with its slots, character picker and costume panels).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        const int FaceCount = 3;

        // The bust-up viewer's list: body prefab, face prefab (empty: "<body>_face"), first expression.
        static readonly string[][] BustUps = { new[] { "chara01_A", "", "0" }, new[] { "chara02_A.prefab", "", "1" }, new[] { "chara03_A", "chara03_A_face", "2" } };

        static void RegisterCharacters()
        {
            foreach (string[] entry in BustUps)
            {
                string body = System.IO.Path.GetFileNameWithoutExtension(entry[0]);
                Prefabs["chara/" + body] = () => BodyPrefab(body);
                Prefabs["chara/" + body + "_face"] = () => FacePrefab(body + "_face");
            }
            Scenes["SelectCharacter"] = () =>
            {
                Obj("ADVManager", null, typeof(ADVManager));
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                CommonCharacterBustUpShow show = Add<CommonCharacterBustUpShow>("BustUp", canvas);
                foreach (string[] entry in BustUps)
                    show.fileList.Add(new CommonCharacterBustUpShow.File { FileName = entry[0], FaceFileName = entry[1], firstFaceNo = int.Parse(entry[2]) });
                Bind(Add<Button>("Prev", canvas), show, "ChangeBustUpAddNum", -1);
                Bind(Add<Button>("Next", canvas), show, "ChangeBustUpAddNum", 1);
            };
            Scenes["DressUp"] = DressUp;
        }

        static GameObject BodyPrefab(string name)
        {
            GameObject root = Obj(name);
            Obj("face", Obj("base", root), typeof(charatest));
            return root;
        }

        // Sprite names of each expression: prefix + expression + "_" + state.
        static List<string> Names(string prefix, int face, int count)
        {
            List<string> names = new List<string>();
            for (int i = 0; i < count; i++) names.Add(prefix + face + "_" + i);
            return names;
        }

        // The face: root (its camera draws it) / Canvas / chara / base / face (ChangeFace) / group / part, so a part's
        // sixth ancestor is the root whose name gives the atlas and the speaking character's name.
        static GameObject FacePrefab(string name)
        {
            GameObject root = Obj(name, null, typeof(Camera), typeof(CameraTargetTextureUnLoad));
            GameObject face = Obj("face", Obj("base", Obj("chara", Obj("Canvas", root, typeof(Canvas)))));
            face.AddComponent<ChangeFace>().face = new GameObject[FaceCount];
            GameObject eyes = Obj("eyes", face), mouth = Obj("mouth", face);
            MoveEye eye = Part<MoveEye>("eye", eyes);
            ChangeEyebrow eyebrow = Part<ChangeEyebrow>("eyebrow", eyes);
            eyebrow._moveeye = eye;
            MoveMouse mouse = Part<MoveMouse>("mouse", mouth);
            ChangeChin chin = Part<ChangeChin>("chin", mouth);
            ChangeEXTRAParts part = Part<ChangeEXTRAParts>("extra", Obj("extra", face));
            part.parentObj = root;
            part.parts2 = new string[FaceCount];
            Part<ChangeCheek>("cheek", face)._base = true;
            var eyeNames = new List<MoveEye.EyeList2>();
            var browNames = new List<ChangeEyebrow.EyebrowList2>();
            var mouthNames = new List<MoveMouse.MouseList2>();
            for (int k = 0; k < FaceCount; k++)
            {
                eyeNames.Add(new MoveEye.EyeList2(Names("eye", k, 3)));
                browNames.Add(new ChangeEyebrow.EyebrowList2(Names("eyebrow", k, 3)));
                mouthNames.Add(new MoveMouse.MouseList2(Names("mouth", k, 4)));
                chin._chinList2.Add(new ChangeChin.ChinList2(Names("chin", k, 4)));
                part.parts2[k] = k == 0 ? string.Empty : "extra" + k;
            }
            Set(eye, "_eyeList2", eyeNames);
            Set(eyebrow, "_eyebrowList2", browNames);
            Set(mouse, "_mouseList2", mouthNames);
            return root;
        }

        static Image Picture(string name, GameObject parent)
        {
            Image image = Obj(name, parent, typeof(Image), typeof(Button)).GetComponent<Image>();
            image.sprite = Sprite.Create(null, new Rect(0f, 0f, 0f, 0f), Vector2.zero);
            image.sprite.name = name;
            return image;
        }

        // A costume panel: hidden, a button per costume (ClothChangeImage.Dicide) and a close button.
        static GameObject ClothPanel(GameObject canvas, ClothChangeImage cloth, ClothPanelClose close, string name, params int[] costumes)
        {
            GameObject panel = Obj(name, canvas);
            foreach (int c in costumes) Bind(Add<Button>("Cloth" + c, panel), cloth, "Dicide", c);
            Bind(Add<Button>("Close", panel), close, "ClothpanelClose");
            panel.SetActive(false);
            return panel;
        }

        static void DressUp()
        {
            string[] suffix = { "", "1", "2", "3" };
            GameObject canvas = Obj("RenderCanvas", null, typeof(Canvas));
            ClothPanelOpen open = canvas.AddComponent<ClothPanelOpen>();
            ChangeImage change = Add<ChangeImage>("ChangeImage", canvas);
            ClothChangeImage cloth = Add<ClothChangeImage>("ClothChangeImage", canvas);
            GameObject title = Obj("Title1", canvas);
            GameObject slots = Obj("GameObject", Obj("Content", Obj("ScrollView", Obj("Show", title))));
            GameObject charaPanel = Obj("CharaPanel", canvas);
            GameObject pictures = Obj("Content", Obj("ScrollView", charaPanel));
            PanelClose panelClose = Add<PanelClose>("Close", charaPanel);
            panelClose.CharaPanel = charaPanel;
            Bind(panelClose.gameObject.AddComponent<Button>(), panelClose, "CharapanelClose");
            ClothPanelClose clothClose = canvas.AddComponent<ClothPanelClose>();
            // Auto compares the first slot's picture with the third character's.
            AutoChangePanel auto = PlainObject("Auto", title, typeof(AutoChangePanel)).GetComponent<AutoChangePanel>();
            for (int i = 0; i < 4; i++)
            {
                Image slot = Picture("Chara" + suffix[i], slots);
                Button button = slot.GetComponent<Button>();
                Bind(button, change, "SetNo", i);
                Bind(button, cloth, "SetNo", i);
                Bind(button, open, "ClothShowPanel", i);
                Bind(Picture("ChangeChara" + suffix[i], pictures).GetComponent<Button>(), change, "Dicide", i);
                if (i == 0) auto.Chara = slot;
            }
            auto.ChangeChara2 = pictures.transform.Find("ChangeChara2").GetComponent<Image>();
            charaPanel.SetActive(false);
            PanenlOpen charaChange = Add<PanenlOpen>("CharaChange", title);
            charaChange.CharaPanel = charaPanel;
            Bind(charaChange.gameObject.AddComponent<Button>(), charaChange, "showPanel");
            Bind(auto.gameObject.AddComponent<Button>(), auto, "AutoChange");
            open.Panel = auto.Panel = ClothPanel(canvas, cloth, clothClose, "Panel", 0);
            open.Panel1 = ClothPanel(canvas, cloth, clothClose, "Panel1", 1, 2);
            open.Panel2 = ClothPanel(canvas, cloth, clothClose, "Panel2", 3, 4, 5);
            open.Panel3 = ClothPanel(canvas, cloth, clothClose, "Panel3", 6, 7);
            open.ClothPanel = ClothPanel(canvas, cloth, clothClose, "ClothPanel");
            clothClose.ClothPanel = open.ClothPanel;
            clothClose.Panel = open.Panel;
            clothClose.Panel1 = open.Panel1;
            clothClose.Panel2 = open.Panel2;
            clothClose.Panel3 = open.Panel3;
        }
    }
}
