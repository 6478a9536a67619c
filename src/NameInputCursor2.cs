using UnityEngine;

/// <summary>
/// Cursor of the name entry's candidate window, moved like NameInputCursor: posx/posy index moveposx
/// and moveposy (the visible columns and rows); moving past the top or bottom row scrolls the list
/// by one line (curIndexY, 0 to the maximum set for the list shown).
/// </summary>
public class NameInputCursor2 : MonoBehaviour
{
    private AudioManager audiomanager;

    public int[] moveposx;
    public int[] moveposy;

    private int posx;
    private int posy;
    private int curIndexY;
    private int curMaxIndexY;
    private int time;
    private int downtime;
    private int wait = 10;

    private bool stop = true;

    void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    void Update()
    {
        if (stop)
        {
            return;
        }
        // Key repeat as in NameInputCursor: every 10 frames, every 2 once held for more than 20.
        if (Input.GetButton("Dleft") || Input.GetButton("Dup") || Input.GetButton("Dright") || Input.GetButton("Ddown"))
        {
            downtime += 1;
        }
        else
        {
            downtime = 0;
        }
        wait = downtime > 20 ? 2 : 10;
        if (time >= wait)
        {
            int moveX = Input.GetButton("Dleft") ? -1 : Input.GetButton("Dright") ? 1 : 0;
            int moveY = Input.GetButton("Dup") ? -1 : Input.GetButton("Ddown") ? 1 : 0;
            if (moveX != 0 || moveY != 0)
            {
                if (moveX < 0 && posx != 0 || moveX > 0 && posx != moveposx.Length - 1)
                {
                    audiomanager.PlaySysSEStart("sysse_select");
                    posx += moveX;
                }
                if (moveY < 0)
                {
                    if (posy != 0)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        posy--;
                    }
                    else if (curIndexY > 0)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        curIndexY--;
                    }
                }
                else if (moveY > 0)
                {
                    if (posy != moveposy.Length - 1)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        posy++;
                    }
                    else if (curIndexY < curMaxIndexY)
                    {
                        audiomanager.PlaySysSEStart("sysse_select");
                        curIndexY++;
                    }
                }
                gameObject.transform.SetLocalPositionX(moveposx[posx]);
                gameObject.transform.SetLocalPositionY(moveposy[posy]);
                time = 0;
            }
        }
        time++;
    }

    public void CurStop()
    {
        stop = true;
    }

    public void CurStart()
    {
        stop = false;
    }

    public int GetPosX()
    {
        return posx;
    }

    public int GetPosY()
    {
        return posy;
    }

    public int GetCurIndexY()
    {
        return curIndexY;
    }

    // Set when a new candidate list is shown: the cursor goes back to its first character.
    public void SetCurMaxIndexY(int max)
    {
        curMaxIndexY = max;
        posx = 0;
        posy = 0;
        curIndexY = 0;
        gameObject.transform.SetLocalPositionX(moveposx[posx]);
        gameObject.transform.SetLocalPositionY(moveposy[posy]);
    }
}
