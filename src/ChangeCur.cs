/*
 * Moves a highlight cursor through a vertical list of UI entries. Only the cursor object of the
 * focused entry is shown, and its optional on/off text objects and the setumei_mage sprite are
 * swapped to match. Focus can be copied from another ChangeCur when inheritance is set, and
 * GetFocus exposes it. Input is read only once time reaches wait, and any non-zero input restarts
 * the count, which sets the repeat rate while a direction is held. Only vertical input moves
 * focus; horizontal input only restarts the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeCur : MonoBehaviour
{
    private AudioManager audiomanager;

    public GameObject[] _curobject;

    public GameObject[] _onText;
    public GameObject[] _offText;

    public Image setumei_mage;
    public Sprite[] setumei_image_sprites;

    /// <summary>
    /// Starting index used when inheritance is off or the inherited focus is negative; it must be a
    /// valid index into _curobject.
    /// </summary>
    public int firstfocus;

    /// <summary>
    /// prev_focus is the index whose cursor and text objects are currently shown, so Update knows
    /// which ones to hide when focus moves.
    /// </summary>
    int focus;
    int prev_focus;

    int time;
    int wait;

    public bool inheritance;
    public ChangeCur inheritanceChangeCur;

    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    void Awake()
    {
        audiomanager = AudioManager.Instance;

        if (inheritance)
        {
            focus = inheritanceChangeCur.focus;
        }

        // Without inheritance, or with a negative inherited focus, the cursor starts at firstfocus.
        if (!inheritance || focus < 0)
        {
            focus = firstfocus;
        }

        prev_focus = focus;

        for (int i = 0; i < _curobject.Length; i++)
        {
            _curobject[i].SetActive(false);
        }
        _curobject[focus].SetActive(true);
    }

    void OnEnable()
    {        
        if (inheritance)
        {
            focus = inheritanceChangeCur.focus;
        }

        // Unlike Awake, a non-inherited focus is not reset here, so a menu that is disabled and
        // re-enabled keeps its last position.
        if (focus < 0)
        {
            focus = firstfocus;
        }

        prev_focus = focus;
        for (int i = 0; i < _curobject.Length; i++)
        {
            _curobject[i].SetActive(false);
        }
        _curobject[focus].SetActive(true);
        // Resetting time with wait at 10 makes the menu ignore input for its first 10 frames after
        // each enable.
        time = 0;
        wait = 10;
    }

    // Update is called once per frame
    void Update()
    {       
        if (!Config.upDateStop && time >= wait)
        {
            Vector2 axis = Vector2.zero;
            axis.x = Input.GetAxisRaw(m_HorizontalAxis);
            axis.y = Input.GetAxisRaw(m_VerticalAxis);
                        

            if (Input.GetButton("Dleft"))
            {
                axis.x = -1;
            }
            if (Input.GetButton("Dup"))
            {
                axis.y = 1;
            }
            if (Input.GetButton("Dright"))
            {
                axis.x = 1;
            }
            if (Input.GetButton("Ddown"))
            {                                
                axis.y = -1;                
            }
            
            // On the frame an axis button is first pressed, a partial value is pushed to ±1;
            // otherwise a value such as 0.6 would truncate to 0 in the int cast below and not move
            // the cursor.
            if (Input.GetButtonDown(m_HorizontalAxis))
            {
                if (axis.x < 0)
                {
                    axis.x = -1;
                }
                if (axis.x > 0)
                {
                    axis.x = 1;
                }
            }
            if (Input.GetButtonDown(m_VerticalAxis))
            {
                if (axis.y < 0)
                {
                    axis.y = -1;
                }
                if (axis.y > 0)
                {
                    axis.y = 1;
                }
            }
            // Up gives axis.y 1 and lowers the index, and focus wraps past either end; with 4
            // entries, moving up from 0 gives -1, which becomes 3.
            focus -= (int)axis.y;

            if (focus >= _curobject.Length)
            {
                focus = 0;
            }
            if (focus < 0)
            {
                focus = _curobject.Length - 1;
            }

            if (focus != prev_focus)
            {
                StartCoroutine(audiomanager.PlaySysSE("sysse_select"));

                _curobject[prev_focus].SetActive(false);
                if (_onText.Length > 0)
                {
                    _onText[prev_focus].SetActive(false);
                    _offText[prev_focus].SetActive(true);
                }
                prev_focus = focus;
                _curobject[focus].SetActive(true);
                if (_onText.Length > 0)
                {
                    _onText[focus].SetActive(true);
                    _offText[focus].SetActive(false);
                }

                if (setumei_mage != null)
                {
                    setumei_mage.sprite = setumei_image_sprites[focus];
                    setumei_mage.SetNativeSize();
                }
            }
            if (axis.x != 0 || axis.y != 0)
            {
                time = 0;
            }
        }
        time++;
    }

    public int GetFocus()
    {
        return focus;
    }
}
