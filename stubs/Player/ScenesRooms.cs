// The Player's table for the rooms: MusicRoom (two pages of five tracks), MovieRoom (its movie buttons,
// the seen count and the hidden group that goes to the movie), Logo (the opening's CommonLogo) and Movie, and the gem
// shop (PurchaseManager with its item row prefab): the prefab Prefab/PurchaseGems, and the panel the story screens hold.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterRooms()
        {
            Prefabs["Prefab/PurchaseGems/item"] = () =>
            {
                GameObject row = Obj("item", null, typeof(Image), typeof(Button));
                Add<Text>("Title", row);
                Add<Text>("Price", row);
                return row;
            };
            Prefabs["Prefab/PurchaseGems"] = () => GemShop("PurchaseGems", null);
            Scenes["MusicRoom"] = () =>
            {
                GameObject panel = Obj("MusicRoom", Obj("Canvas", null, typeof(Canvas)), typeof(CanvasGroup), typeof(CommonUI));
                MusicRoom room = panel.AddComponent<MusicRoom>();
                Set(room, "commonUI", panel.GetComponent<CommonUI>());
                room.bgmlist = new string[10];
                room.titlelist = new string[10];
                room.pageObjects = new GameObject[2];
                room.pageButtonObjects = new GameObject[2];
                for (int page = 0; page < 2; page++)
                {
                    room.pageObjects[page] = Obj("Page" + (page + 1), panel);
                    room.pageButtonObjects[page] = Obj("PageButton" + (page + 1), panel);
                    for (int i = page * 5; i < page * 5 + 5; i++)
                    {
                        string file = "bgm_" + (i + 1).ToString("00");
                        room.bgmlist[i] = file;
                        room.titlelist[i] = "Track " + (i + 1);
                        Button track = Bind(Add<Button>("Track" + (i + 1), room.pageObjects[page]), room, "SetBGMNo", i);
                        Bind(track, room, "PlayBGM", file);
                        MusicRoom_AlreadyReadCheck label = Obj("Text", track.gameObject, typeof(Text), typeof(MusicRoom_AlreadyReadCheck)).GetComponent<MusicRoom_AlreadyReadCheck>();
                        label.filename = file;
                        label.showtext = room.titlelist[i];
                        label.hidetext = "？？？";
                    }
                }
                room.pageObjects[1].SetActive(false);
                room.pageButtonObjects[1].SetActive(false);
                Bind(Add<Button>("Stop", panel), room, "StopBGM");
                Set(room, "playStateIcon", new Sprite[3]);
                Set(room, "modeIcon", new Image[4]);
                Set(room, "modeIcon_On", new Sprite[4]);
                Set(room, "modeIcon_Off", new Sprite[4]);
            };
            Scenes["MovieRoom"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                GameObject panel = Obj("MovieRoom", canvas, typeof(CanvasGroup), typeof(CommonUI));
                GameObject toMovie = Obj("ToMovie", canvas, typeof(CanvasGroup), typeof(CommonUI));
                toMovie.SetActive(false);
                MovieRoom room = panel.AddComponent<MovieRoom>();
                Set(room, "commonui_Show", panel.GetComponent<CommonUI>());
                Set(room, "commonui_Hide", toMovie.GetComponent<CommonUI>());
                room.setfocusbutton = panel.AddComponent<SetFocusButton>();
                room.filename = new[] { "movie_01.mp4", "movie_02.mp4", "movie_03.mp4" };
                room.Buttons = new Button[3];
                for (int i = 0; i < 3; i++)
                {
                    room.Buttons[i] = Part<Button>("Movie" + (i + 1), panel);
                    room.Buttons[i].transform.localPosition = new Vector3(200f * i, 0f, 0f);
                }
                Set(room.setfocusbutton, "focusButton", room.Buttons[0]);
                // A button for either of two movies, locked until one of them was seen.
                GameObject extra = Obj("Extra", panel, typeof(Image), typeof(Button));
                extra.transform.localPosition = new Vector3(600f, 0f, 0f);
                MovieRoom_AlreadyReadCheck check = extra.AddComponent<MovieRoom_AlreadyReadCheck>();
                check.filename = "movie_02,movie_03";
                check.button = extra.GetComponent<Button>();
                check.commonui = panel.GetComponent<CommonUI>();
                Set(check, "commonui_Show", panel.GetComponent<CommonUI>());
                Set(check, "commonui_Hide", toMovie.GetComponent<CommonUI>());
                Set(check, "movieroom", room);
                Set(check, "setfocusbutton", room.setfocusbutton);
                Set(Obj("SeenCount", panel, typeof(Text), typeof(MovieRoom_AlreadyReadNumCheck)).GetComponent<MovieRoom_AlreadyReadNumCheck>(),
                    "filenames", new[] { "movie_01", "movie_02", "movie_03" });
            };
            Scenes["Logo"] = () =>
            {
                CommonLogo logo = Add<CommonLogo>("CommonLogo");
                logo.movie = "_kbo_op.mp4";
                logo.nextscene = "Top";
            };
            Scenes["Movie"] = () => Add<Movie>("Movie");
        }

        // The gem shop: a header text, the item rows' content and a close button.
        static GameObject GemShop(string name, GameObject parent)
        {
            GameObject shop = Obj(name, parent, typeof(Canvas));
            PurchaseManager manager = shop.AddComponent<PurchaseManager>();
            manager.headerText = Add<Text>("Header", shop);
            manager.itemContent = Obj("Content", shop);
            manager.itemPrefab = Resources.Load<GameObject>("Prefab/PurchaseGems/item");
            Bind(Add<Button>("Close", shop), shop, "SetActive", false);
            return shop;
        }
    }
}
