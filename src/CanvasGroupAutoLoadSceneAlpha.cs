using UnityEngine;

/// <summary>
/// Keeps the canvas hidden until ChangeImageLanguageType finishes processing, then shows it once.
/// </summary>
public class CanvasGroupAutoLoadSceneAlpha : MonoBehaviour
{
    private CanvasGroup canvasgroup;
    private bool updated=false;


    void Awake()
    {
        if (GetComponent<CanvasGroup>() != null)
        {
            canvasgroup = GetComponent<CanvasGroup>();
        }
        else
        {
            canvasgroup = gameObject.AddComponent<CanvasGroup>();
        }
        // Starts fully transparent from Awake, so the first frame never shows the canvas before
        // processing is done.
        canvasgroup.alpha = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(updated == false && ChangeImageLanguageType.isProcessing == false)
        {
            // The flag makes the alpha switch happen only once, so later changes to the alpha are
            // not overwritten.
            updated = true;
            canvasgroup.alpha = 1;
        }
    }
}
