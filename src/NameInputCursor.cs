/*
 * Moves a grid cursor with the D-pad buttons, placing it at the positions in moveposx and moveposy
 * and reporting its cell through GetPosX and GetPosY. Held direction input speeds up repeats: a
 * move is allowed every 10 frames, or every 2 frames once the input has been held for more than 20
 * frames. CurStop and CurStart switch the whole Update off and on, which NameInput uses to pass
 * input between its two cursors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NameInputCursor : MonoBehaviour {
    private AudioManager audiomanager;

    //カーソルの位置（x座標）格納用
    public int[] moveposx;
    //カーソルの位置（y座標）格納用
    public int[] moveposy;

    private int posx;
    private int posy;
    private Vector2 move;
    /// <summary>
    /// time counts frames since the last move, downtime counts consecutive frames with a direction
    /// held, and wait is the number of frames needed between moves.
    /// </summary>
    private int time;
    private int downtime;
    private int wait;

    private bool stop = false;

    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";

    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    void Awake() {
        audiomanager = AudioManager.Instance;
    }

    // Use this for initialization
    void Start() {
        move = new Vector2();
        wait = 10;
    }

    // Update is called once per frame
    void Update() {

        if (!stop) {

            if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow) ||
                Input.GetButton("Dleft") || Input.GetButton("Dup") || Input.GetButton("Dright") || Input.GetButton("Ddown")) {
                downtime += 1;
            }
            else {
                downtime = 0;
            }
            // Example: holding right moves at once after an idle spell, then again after 10
            // frames, and every 2 frames once the hold passes 20 frames.
            if (downtime > 20) {
                wait = 2;
            }
            else {
                wait = 10;
            }
            if (time >= wait) {
                //カーソルの移動方向を求める
                Vector2 move = Vector2.zero;

                if (Input.GetButton ("Dleft")) {
                    move.x = -1;
                }
                if (Input.GetButton ("Dup")) {
                    move.y = 1;
                }
                if (Input.GetButton ("Dright")) {
                    move.x = 1;
                }
                if (Input.GetButton ("Ddown")) {
                    move.y = -1;
                }
                // These checks only keep an existing sign of move at ±1; they never set a
                // direction themselves.
                if (Input.GetButtonDown (m_HorizontalAxis)) {
                    if (move.x < 0) {
                        move.x = -1;
                    }
                    if (move.x > 0) {
                        move.x = 1;
                    }
                }
                if (Input.GetButtonDown (m_VerticalAxis)) {
                    if (move.y < 0) {
                        move.y = -1;
                    }
                    if (move.y > 0) {
                        move.y = 1;
                    }
                }
                if(move.x != 0 || move.y != 0) {
                    //x軸の移動処理
                    if (move.x < 0) {
                        //左に移動
                        if (posx != 0) {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posx += (int)move.x;
                        }
                        if (posx == moveposx.Length - 1 && posy < 2) {
                            posx -= 1;
                        }
                    }
                    else if (move.x > 0) {
                        //右に移動
                        if (posy < 2) {
                            if (posx != moveposx.Length - 2) {
                                audiomanager.PlaySysSEStart("sysse_select");
                                posx += (int)move.x;
                            }
                        }
                        else {
                            if (posx != moveposx.Length - 1) {
                                audiomanager.PlaySysSEStart("sysse_select");
                                posx += (int)move.x;
                            }
	                    }
                    }
                    //y軸の移動処理
                    if (move.y < 0) {
                        //下に移動
                        if (posy != moveposy.Length - 1) {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posy += (int)(-move.y);
                        }
                    }
                    else if (move.y > 0) {
                        //上に移動
                        if (posy != 0) {
                                // In the last column the cursor can't move up past row 2, so it
                                // never reaches rows 0 and 1 there.
                                if (posx == moveposx.Length - 1) {
                                   if (posy > 2) {
                                        audiomanager.PlaySysSEStart("sysse_select");
                                        posy += (int)(-move.y);
                                    }
                                }
                                else {
                                    audiomanager.PlaySysSEStart("sysse_select");
                                    posy += (int)(-move.y);
                                }
                        }
                    }
                    //カーソルの移動
                    gameObject.transform.SetLocalPositionX(moveposx [posx]);
                    gameObject.transform.SetLocalPositionY(moveposy [posy]);
                    // time is reset only when a move happens, so the next move waits a full wait
                    // period.
                    time = 0;
                }
            }
            time++;
        }
    }

    /// <summary>
    /// While stopped, time and downtime are frozen and the cursor ignores input.
    /// </summary>
    public void CurStop() {
        stop = true;
    }

    public void CurStart() {
        stop = false;
    }

    public int GetPosX() {
        return posx;
    }

    public int GetPosY() {
        return posy;
    }
}
