/*
 * Copies the sprite of another Image onto this object's Image at native size, once in Awake and
 * again whenever the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteCopy : MonoBehaviour
{
    [SerializeField]
    private Image copyImage;

    private Image image;

    private void Awake()
    {
        image = GetComponent<Image>();
        image.sprite = copyImage.sprite;
        image.SetNativeSize();
    }

    // Start is called before the first frame update.
    void Start()
    {
    }

    private void OnEnable()
    {
        image.sprite = copyImage.sprite;
        image.SetNativeSize();
    }
}
