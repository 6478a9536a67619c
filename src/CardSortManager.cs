/*
 * Rebuilds and orders the player's card list, and flips the on-screen button order when the sort
 * direction is toggled. Sort copies the cards held in UserDataController.userPlayData into the
 * caller's list and orders them by the chosen key. SortInit first destroys the caller's existing
 * card GameObjects and empties the parallel button, image and long-press lists, then does the
 * same. ChangeUpDown then works on buttons already built from that list: it toggles the direction
 * and mirrors every button's look, click handler and popup data end to end, so the lists passed to
 * it must stay index-aligned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardSortManager : MonoBehaviour
{
    /// <summary>
    /// Compared as ints against sort_updown, so SORT_UP is 0 and SORT_DOWN is 1.
    /// </summary>
    public enum SORT_UPDOWN { SORT_UP, SORT_DOWN }
    public enum SHOW_TYPE { SHOW_ALL }
    public enum CARD_SHOW_TYPE { showType_character, showType_rarity, showType_expansion, showType_item, showType_jyogo, showType_cost, showType_color, showType_lP, showType_attackCount }
    /// <summary>
    /// Destroys the old card objects and empties the four caller-owned lists so they can be
    /// refilled from the freshly sorted userCard; every list is changed in place, not replaced.
    /// </summary>
    public static void SortInit(int sort_type, int show_type, int sort_updown, List<GameObject> objList, List<Button> buttonList, List<Image> buttonImageList, List<CardListLongPressEvent> cllpeList, List<UserDataController.UserCard> userCard)
    {
        for (int i = 0; i < objList.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so these objects may still
            // show this frame although the list no longer holds them.
            Destroy(objList[i]);
        }
        objList.Clear();
        buttonList.Clear();
        buttonImageList.Clear();
        cllpeList.Clear();
        Sort(sort_type, show_type, sort_updown, userCard);
    }
    /// <summary>
    /// Replaces userCard's contents with the cards in UserDataController.userPlayData.user_card and
    /// sorts them in place. A sort_type other than 0, 1, 2, 3 or 9, or a sort_updown other than 0
    /// or 1, leaves the cards in source order.
    /// </summary>
    public static void Sort(int sort_type, int show_type, int sort_updown, List<UserDataController.UserCard> userCard)
    {
        userCard.Clear();
        for (int i = 0; i < UserDataController.userPlayData.user_card.Count; i++)
        {
            userCard.Add(UserDataController.userPlayData.user_card[i]);
        }
        switch (sort_type)
        {
            case 0:// レアリティ
                switch (sort_updown)
                {
                    case (int)SORT_UPDOWN.SORT_UP:// 昇順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // Primary key is rarity, then chara_id and card_id break ties. For
                                // example, rarities 3 and 5 give -2, so a comes first; equal
                                // rarities with chara_id 10 and 7 give 3, so b comes first.
                                int r = a.rarity - b.rarity;
                                r = r != 0 ? r : a.chara_id - b.chara_id;
                                r = r != 0 ? r : a.card_id - b.card_id;
                                return r;
                            }
                        );
                        break;
                    case (int)SORT_UPDOWN.SORT_DOWN:// 降順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // Descending swaps a and b in every key, including the
                                // tie-breakers, so the result is the exact reverse of ascending
                                // when no two cards share all three keys.
                                int r = b.rarity - a.rarity;
                                r = r != 0 ? r : b.chara_id - a.chara_id;
                                r = r != 0 ? r : b.card_id - a.card_id;
                                return r;
                            }
                        );
                        break;
                }
                break;
            case 1:// 信頼度
                switch (sort_updown)
                {
                    case (int)SORT_UPDOWN.SORT_UP:// 昇順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // Same three-level key as the rarity sort, with trust as the
                                // primary field.
                                int r = a.trust - b.trust;
                                r = r != 0 ? r : a.chara_id - b.chara_id;
                                r = r != 0 ? r : a.card_id - b.card_id;
                                return r;
                            }
                        );
                        break;
                    case (int)SORT_UPDOWN.SORT_DOWN:// 降順
                        userCard.Sort(
                            (a, b) =>
                            {
                                int r = b.trust - a.trust;
                                r = r != 0 ? r : b.chara_id - a.chara_id;
                                r = r != 0 ? r : b.card_id - a.card_id;
                                return r;
                            }
                        );
                        break;
                }
                break;
            case 2:// レベル
                switch (sort_updown)
                {
                    case (int)SORT_UPDOWN.SORT_UP:// 昇順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // Same three-level key, with lv as the primary field.
                                int r = a.lv - b.lv;
                                r = r != 0 ? r : a.chara_id - b.chara_id;
                                r = r != 0 ? r : a.card_id - b.card_id;
                                return r;
                            }
                        );
                        break;
                    case (int)SORT_UPDOWN.SORT_DOWN:// 降順
                        userCard.Sort(
                            (a, b) =>
                            {
                                int r = b.lv - a.lv;
                                r = r != 0 ? r : b.chara_id - a.chara_id;
                                r = r != 0 ? r : b.card_id - a.card_id;
                                return r;
                            }
                        );
                        break;
                }
                break;
            case 3:// カード入手日時
                switch (sort_updown)
                {
                    case (int)SORT_UPDOWN.SORT_UP:// 昇順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // created is parsed again on every comparison, so any string
                                // DateTimeOffset.Parse cannot read makes the whole sort throw.
                                DateTimeOffset ad = DateTimeOffset.Parse(a.created);
                                DateTimeOffset bd = DateTimeOffset.Parse(b.created);
                                // Compares the parsed fields from year down to millisecond as they
                                // stand in each value's own offset, then card_id for equal
                                // timestamps; parts finer than a millisecond are not compared.
                                int r = ad.Year - bd.Year;
                                r = r != 0 ? r : ad.Month - bd.Month;
                                r = r != 0 ? r : ad.Day - bd.Day;
                                r = r != 0 ? r : ad.TimeOfDay.Hours - bd.TimeOfDay.Hours;
                                r = r != 0 ? r : ad.TimeOfDay.Minutes - bd.TimeOfDay.Minutes;
                                r = r != 0 ? r : ad.TimeOfDay.Seconds - bd.TimeOfDay.Seconds;
                                r = r != 0 ? r : ad.TimeOfDay.Milliseconds - bd.TimeOfDay.Milliseconds;
                                r = r != 0 ? r : a.card_id - b.card_id;
                                return r;
                            }
                        );
                        break;
                    case (int)SORT_UPDOWN.SORT_DOWN:// 降順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // Mirror of the ascending comparison with ad and bd swapped in
                                // every field and in card_id.
                                DateTimeOffset ad = DateTimeOffset.Parse(a.created);
                                DateTimeOffset bd = DateTimeOffset.Parse(b.created);
                                int r = bd.Year - ad.Year;
                                r = r != 0 ? r : bd.Month - ad.Month;
                                r = r != 0 ? r : bd.Day - ad.Day;
                                r = r != 0 ? r : bd.TimeOfDay.Hours - ad.TimeOfDay.Hours;
                                r = r != 0 ? r : bd.TimeOfDay.Minutes - ad.TimeOfDay.Minutes;
                                r = r != 0 ? r : bd.TimeOfDay.Seconds - ad.TimeOfDay.Seconds;
                                r = r != 0 ? r : bd.TimeOfDay.Milliseconds - ad.TimeOfDay.Milliseconds;
                                r = r != 0 ? r : b.card_id - a.card_id;
                                return r;
                            }
                        );
                        break;
                }
                break;
            case 9:// キャラ別
                switch (sort_updown)
                {
                    case (int)SORT_UPDOWN.SORT_UP:// 昇順
                        userCard.Sort(
                            (a, b) =>
                            {
                                // The character sort has only two keys, chara_id then card_id.
                                int r = a.chara_id - b.chara_id;
                                r = r != 0 ? r : a.card_id - b.card_id;
                                return r;
                            }
                        );
                        break;
                    case (int)SORT_UPDOWN.SORT_DOWN:// 降順
                        userCard.Sort(
                            (a, b) =>
                            {
                                int r = b.chara_id - a.chara_id;
                                r = r != 0 ? r : b.card_id - a.card_id;
                                return r;
                            }
                        );
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// Returns the new direction, which the caller must keep. With init true, SORT_UP returns at
    /// once with nothing touched, while SORT_DOWN keeps its value and label but still reverses the
    /// buttons. With init false, the value and label text are toggled before the reversal.
    /// </summary>
    public static int ChangeUpDown(bool init, int sort_updown, Text upDownText, List<Button> buttonList, List<CardListLongPressEvent> cllpeList, List<Image> buttonImageList, List<Button> btList)
    {
        if (init)
        {
            if (sort_updown == (int)SORT_UPDOWN.SORT_UP)
            {
                return sort_updown;
            }
        }
        else
        {
            switch (sort_updown)
            {
                case (int)SORT_UPDOWN.SORT_UP:
                    sort_updown = (int)SORT_UPDOWN.SORT_DOWN;
                    // The label shows the direction now in force.
                    upDownText.text = "降順";
                    break;
                case (int)SORT_UPDOWN.SORT_DOWN:
                    sort_updown = (int)SORT_UPDOWN.SORT_UP;
                    upDownText.text = "昇順";
                    break;
            }
        }
        List<Sprite> buttonSpriteList = new List<Sprite>();
        List<Button> buttonFunctionList = new List<Button>();
        List<Image> buttonColorList = new List<Image>();
        List<string> charaNameList = new List<string>();
        List<CardListLongPressEvent> cllpeCopyList = new List<CardListLongPressEvent>();
        // The first pass snapshots each button's sprite, click event, color, label text and
        // long-press popup manager and id, so the second pass can overwrite buttons without losing
        // values it has yet to read. buttonImageList and cllpeList must be at least as long as
        // buttonList, and each button needs a child named Text with a Text component.
        for (int i = 0; i < buttonList.Count; i++)
        {
            buttonSpriteList.Add(buttonList[i].GetComponent<Image>().sprite);
            GameObject objBuffer = new GameObject();
            Button buttonBuffer = objBuffer.AddComponent<Button>();
            Image imageBuffer = objBuffer.AddComponent<Image>();
            CardListLongPressEvent cllpeBuffer = objBuffer.AddComponent<CardListLongPressEvent>();
            cllpeBuffer.SetCardPOPUPManager(cllpeList[i].GetCardPOPUPManager());
            cllpeBuffer.SetId(cllpeList[i].GetId());
            cllpeCopyList.Add(cllpeBuffer);
            // The event object is shared by reference, not cloned, so the second pass moves whole
            // click handlers between buttons.
            buttonBuffer.onClick = buttonList[i].onClick;
            buttonFunctionList.Add(buttonBuffer);
            imageBuffer.color = buttonImageList[i].color;
            buttonColorList.Add(imageBuffer);
            string textBuffer = buttonList[i].transform.Find("Text").GetComponent<Text>().text;
            charaNameList.Add(textBuffer);
            // Unity defers Destroy to the end of the frame, so these temporary components are
            // still readable in the second loop.
            Destroy(objBuffer);
        }
        List<Sprite> buttonSpriteListBuffer = new List<Sprite>(buttonSpriteList);
        for (int i = 0; i < buttonList.Count; i++)
        {
            // Button i takes the state of button Count-1-i. With three buttons A, B, C, the result
            // reads C, B, A, and the middle one keeps its own state.
            buttonList[i].GetComponent<Image>().sprite = buttonSpriteListBuffer[buttonSpriteListBuffer.Count - 1 - i];
            buttonList[i].onClick = buttonFunctionList[buttonSpriteListBuffer.Count - 1 - i].onClick;
            buttonImageList[i].color = buttonColorList[buttonSpriteListBuffer.Count - 1 - i].color;
            buttonList[i].transform.Find("Text").GetComponent<Text>().text = charaNameList[buttonSpriteListBuffer.Count - 1 - i];
            cllpeList[i].SetCardPOPUPManager(cllpeCopyList[buttonSpriteListBuffer.Count - 1 - i].GetCardPOPUPManager());
            cllpeList[i].SetId(cllpeCopyList[buttonSpriteListBuffer.Count - 1 - i].GetId());
        }
        // btList is reversed in place so its order follows the mirrored buttons.
        btList.Reverse();
        return sort_updown;
    }
}
