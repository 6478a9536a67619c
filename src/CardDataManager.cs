/*
 * Defines the card data shapes used across the game, plus a lazily created manager component that
 * survives scene loads. A static MstCard holds the master card rows. The plain nested classes
 * model a player's cards, share data, panel and bingo entries, panel unlock conditions and a
 * cumulative experience table. The copy constructors of MyCardData and CardData build independent
 * copies, so editing a copy never changes the list or arrays it came from. Constructors of the
 * share, panel and bingo classes allocate every nested array and object up front, so no slot
 * starts null.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// カードデータをゲーム全体でコントロールするためのマネージャー
/// </summary>
public class CardDataManager : MonoBehaviour
{
    /// <summary>
    /// Static, so one flag is shared by every caller and every scene; it starts false.
    /// </summary>
    public static bool isProcessing = false;
    /// <summary>
    /// Created up front so this reference is never null, but its mst_card array stays null until
    /// data is assigned to it.
    /// </summary>
    public static MstCard mstCard = new MstCard();

    /// <summary>
    /// Marked Serializable for serializers that map data by field name, so renaming mst_card or any
    /// MstCardData field changes which key is read or written.
    /// </summary>
    [System.Serializable]
    public class MstCard
    {
        public MstCardData[] mst_card;
    }

    [System.Serializable]
    public class MstCardData
    {
        public int card_id;                //カードのid
        public int chara_id;               //キャラクターのid
        public int chara_skill_id;         //キャラクタースキルのid
        public string created;             //マスターカードの作成年月日
        public int del_flg;                //削除されたフラグ
        public int exp_flg;
        public int growth_id;
        public int leader_skill_id;
        public string modified;
        public string name;                //カードの名前
        public int rarity;                 //カードのレアリティ
    }

    public class MyCardData
    {
        /// <summary>
        /// Stays null after the parameterless constructor; only the copy constructor allocates it.
        /// </summary>
        public List<CardData> haveCards;
        public MyCardData()
        {
        }

        /// <summary>
        /// Deep copy: each card goes through the CardData copy constructor into a new list. The
        /// source's haveCards must not be null, or reading Count throws NullReferenceException.
        /// </summary>
        public MyCardData(MyCardData _mycarddata)
        {
            haveCards = new List<CardData>();
            for (int i = 0; i < _mycarddata.haveCards.Count; i++)
            {
                haveCards.Add(new CardData(_mycarddata.haveCards[i]));
            }
        }
    }

    /// <summary>
    /// Has an empty constructor that leaves every field at its default (0, false or null), and a
    /// copy constructor.
    /// </summary>
    public class CardData
    {
        public int id;		                        //カードの個人id
        public int list_id;
        public int charaNo;                         //カードのキャラクターid
        public int illustrationNo;                  //はいカードのイラストid
        public bool limitBreak;                     //レアリティを超えて限界突破したか
        public int limitBreakCount;                 //レアリティをリミットブレイクした回数
        public int limitBreakCountMax;              //限界突破できる数
        public int limitBreak_dress_id;             //限界突破した場合に差し替わるイラスト
        public string name;		                    //カードの名前
        public string rarity;                       //カードのレアリティ
        public string type;                         //カードの属性
        public int lv;                              //カードのレベル
        public int lv_max;                          //カードのレベルマックス
        public int exp;                             //取得しいる経験値
        public int exp_max;                         //次のレベルまでの取得必要経験値
        /// <summary>
        /// EXPTable's first steps of 100, 120 and 130 keep this 100%/120%/130% ratio.
        /// </summary>
        public int expTableType;                    //経験値テーブル 1は100%　2は120%　3は130%
        public int trust;                           //カードの信頼度
        public int soul_min;                        //カードのソウルステータスパラメータ成長前
        public int soul_max;                        //カードのソウルステータスパラメータ
        public int performance_min;                 //カードのパフォーマンスのステータスパラメータ成長以前
        public int performance_max;                 //カードのパフォーマンスのステータスパラメータ成長以降
        public int technique_min;                   //カードのテクニックのステータスパラメータ成長前
        public int technique_max;                   //カードのテクニックのステータスパラメータ成長後
        public int stamina;                         //カードのスタミナ
        public string skill_name;                   //カードのスキルの名前
        public int skill_type;                      //カードのスキルの種類の番号
        public int skill_lv;                        //カードのスキルの種類のレベル     
        public int skill_lv_max;                    //カードのスキルの種類のレベルの最大            
        public bool initialReward_dress;            //特訓報酬の内容
        public int dress_id;
        public int releaseCharaShareData;           //カードのシート解放数
        /// <summary>
        /// Entries are nullable, so a slot can hold no value instead of 0.
        /// </summary>
        public int?[] deepAffectionScenario_id;     //カードのカード好感度10枚解除のシナリオの数
        public int?[] deckIn;                       //カードがデッキに入っているかのフラグ
        public int dateOfSubscription;              //カードの加入時間

        public CardData()
        {
        }

        /// <summary>
        /// Copies the card field by field.
        /// </summary>
        public CardData(CardData _carddata)
        {
            id = _carddata.id;
            list_id = _carddata.list_id;
            charaNo = _carddata.charaNo;
            illustrationNo = _carddata.illustrationNo;
            limitBreak = _carddata.limitBreak;
            limitBreakCount = _carddata.limitBreakCount;
            limitBreakCountMax = _carddata.limitBreakCountMax;
            limitBreak_dress_id = _carddata.limitBreak_dress_id;
            name = _carddata.name;
            rarity = _carddata.rarity;
            type = _carddata.type;
            lv = _carddata.lv;
            lv_max = _carddata.lv_max;
            exp = _carddata.exp;
            exp_max = _carddata.exp_max;
            expTableType = _carddata.expTableType;
            trust = _carddata.trust;
            soul_min = _carddata.soul_min;
            soul_max = _carddata.soul_max;
            performance_min = _carddata.performance_min;
            performance_max = _carddata.performance_max;
            technique_min = _carddata.technique_min;
            technique_max = _carddata.technique_max;
            stamina = _carddata.stamina;
            skill_name = _carddata.skill_name;
            skill_type = _carddata.skill_type;
            skill_lv = _carddata.skill_lv;
            skill_lv_max = _carddata.skill_lv_max;
            initialReward_dress = _carddata.initialReward_dress;
            dress_id = _carddata.dress_id;
            releaseCharaShareData = _carddata.releaseCharaShareData;
            // Each array is rebuilt element by element, so the copy owns its own storage. A null
            // array on the source leaves the copy's array null too.
            if (_carddata.deepAffectionScenario_id != null)
            {
                deepAffectionScenario_id = new int?[_carddata.deepAffectionScenario_id.Length];
                for (int i = 0; i < deepAffectionScenario_id.Length; i++)
                {
                    deepAffectionScenario_id[i] = _carddata.deepAffectionScenario_id[i];
                }
            }
            if (_carddata.deckIn != null)
            {
                deckIn = new int?[_carddata.deckIn.Length];
                for (int i = 0; i < deckIn.Length; i++)
                {
                    deckIn[i] = _carddata.deckIn[i];
                }
            }
            dateOfSubscription = _carddata.dateOfSubscription;
        }
    }

    /// <summary>
    /// All 316 slots get their own default CardData, so indexing within range never returns null.
    /// </summary>
    public class CardDataBase
    {
        public CardData[] cardDataBase;

        public CardDataBase()
        {
            cardDataBase = new CardData[316];
            for(int i = 0; i < cardDataBase.Length; i++) {
                cardDataBase[i] = new CardData();
            }
        }
    }

    /// <summary>
    /// Index i of each public array is the cumulative total after i+1 steps, so index 0 covers one
    /// step and index 98 covers all 99.
    /// </summary>
    public class EXPTable
    {
        public int[] type01 = new int[99];
        public int[] type02 = new int[99];
        public int[] type03 = new int[99];


        public EXPTable()
        {
            // Scratch arrays for the per-step amounts; only the cumulative arrays outlive the
            // constructor.
            int[] exp01 = new int[99];
            int[] exp02 = new int[99];
            int[] exp03 = new int[99];
            // Each level needs 1.1 times the previous level, truncated to an int: 100, 110, 121,
            // 133 and so on; types 2 and 3 start at 120 and 130.
            for (int i = 0; i < 99; i++)
            {
                if (i == 0)
                {
                    exp01[i] = 100;
                    exp02[i] = 120;
                    exp03[i] = 130;
                }
                else
                {
                    // The float multiply truncates each step, and the next step builds on the
                    // truncated value: type 2 goes 120, 132, 145 because 132 × 1.1 is 145.2.
                    exp01[i] = (int)((exp01[i - 1]) * 1.1f);
                    exp02[i] = (int)((exp02[i - 1]) * 1.1f);
                    exp03[i] = (int)((exp03[i - 1]) * 1.1f);
                }
            }
            // This step adds up the running totals: 100, 210, 331 and so on for type 1.
            for (int i = 0; i < 99; i++)
            {
                if (i == 0)
                {
                    type01[0] = exp01[i];
                    type02[0] = exp02[i];
                    type03[0] = exp03[i];
                }
                else
                {
                    type01[i] = type01[i - 1] + exp01[i];
                    type02[i] = type02[i - 1] + exp02[i];
                    type03[i] = type03[i - 1] + exp03[i];
                }
            }
        }
    }

    public class MyCharaShareData
    {
        /// <summary>
        /// Null after construction; callers must assign the array before indexing it.
        /// </summary>
        public CharaShareData[] charaShareData;

        public MyCharaShareData()
        {
        }
    }

    public class CharaShareData
    {
        public bool[] sheet;            //シートがどの程度解放しているのか 2 or 3
        public bool[] cardScenario;     //カードの好感度シナリオがどの程度解放されているのか 1 or 2
        public int soul;                //シナリオでもらえるそのカードに振り分けられるソウルのパラメータ
        public int performance;         //シナリオでもらえるそのカードに振り分けられるパフォーマンスのパラメータ
        public int technique;           //シナリオでもらえるそのカードに振り分けられるテクニックのパラメータ
        public int trust;               //シナリオでもらえるカードの信頼度
        public int trust_max;           //カードの信頼度のマックス      
        public PanelData[] panelData;

        /// <summary>
        /// The defaults give two sheet flags and one scenario flag, all false, with every counter
        /// at 0. A negative count makes the array allocation throw OverflowException.
        /// </summary>
        public CharaShareData(int sheetNum = 2, int cardScenarioNum = 1)
        {
            sheet = new bool[sheetNum];
            for(int i = 0; i < sheet.Length; i++) {
                sheet[i] = false;
            }
            cardScenario = new bool[cardScenarioNum];
            for(int i = 0; i < cardScenario.Length;i++)
            {
                cardScenario[i] = false;
            }
            soul = 0;
            performance = 0;
            technique = 0;
            trust = 0;
            trust_max = 0;
            // Always two PanelData entries, whatever sheetNum is, each freshly built.
            panelData = new PanelData[2];
            for (int i = 0; i < panelData.Length; i++) {
                panelData[i] = new PanelData();
            }
        }
    }
    /// <summary>
    /// panel, panelRelease, type and value are parallel arrays of nine, so index i in each
    /// describes the same panel.
    /// </summary>
    public class PanelData
    {
        public bool[] panel;                        //パネルid
        public PanelReleaseData[] panelRelease;     //パネル解除のお金やアイテム等
        public int[] type;                          //パネルの種類
        public int[] value;                         //パネルの変動パラメータ
        public BingoData bingoData;                 //ビンゴパネルが配列的に後ろなのはそれまでのパネルが全て解除されているのが条件

        public PanelData()
        {
            panel = new bool[9];
            panelRelease = new PanelReleaseData[9];
            for(int i = 0; i < panelRelease.Length; i++)
            {
                panelRelease[i] = new PanelReleaseData();
            }
            type = new int[9];
            for(int i = 0; i < type.Length; i++)
            {
                type[i] = 0;
            }
            value = new int[9];
            for(int i = 0; i < value.Length; i++)
            {
                value[i] = 0;
            }
            bingoData = new BingoData();
        }
    }
    /// <summary>
    /// bingo, type and value are parallel arrays of four that share one index.
    /// </summary>
    public class BingoData
    {
        public bool[] bingo;
        public int[] type;
        public int[] value;

        public BingoData()
        {
            bingo = new bool[4];
            for (int i = 0; i < bingo.Length; i++)
            {
                bingo[i] = false;
            }
            type = new int[4];
            for (int i = 0; i < type.Length; i++)
            {
                type[i] = 0;
            }
            value = new int[4];
            for (int i = 0; i < value.Length; i++)
            {
                value[i] = 0;
            }
        }
    }
    public class PanelReleaseData
    {
        public int cardLv;          //レベルの解除条件
        public int cardTrust;       //信頼度の解除条件
        public int money;           //お金の解除条件
        public int itemNo;          //アイテムの解除条件
        public int itemNum;         //アイテムの解除個数

        /// <summary>
        /// The defaults set the level condition to 1 and every other condition to 0.
        /// </summary>
        public PanelReleaseData()
        {
            cardLv = 1;
            cardTrust = 0;
            money = 0;
            itemNo = 0;
            itemNum = 0;
        }
    }




    private static CardDataManager mInstance;
    /// <summary>
    /// The first access creates a GameObject named CardDataManager, adds this component and marks
    /// it DontDestroyOnLoad, so later calls from any scene return that same component. Unity's
    /// overloaded == also treats a destroyed component as null, so in that case a new one is made.
    /// </summary>
    public static CardDataManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                var go = new GameObject();
                go.name = "CardDataManager";
                mInstance = go.AddComponent<CardDataManager>();
                DontDestroyOnLoad(go);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    private List<CardData> cardList = new List<CardData>() { };

    private JsonData jsondata;

    // Start is called before the first frame update
    void Start()
    {
        CardDataBase mstCardDataBase = new CardDataBase();
    }

    public static void SetMstCard(string json)
    {
    }



}
