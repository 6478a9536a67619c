using UnityEngine;
using UnityEngine.SceneManagement;

public class ReturnButtonScript : MonoBehaviour
{
    /// <summary>
    /// Keeps this instance's copy of the return scene, because the static value is cleared on
    /// Start.
    /// </summary>
    private string tmpRetScene = "";

    public static string retScene = "";
    // Start is called before the first frame update
    void Start()
    {
        // With no return scene recorded, the button hides itself.
        if(retScene == null || retScene == "")
        {
            this.gameObject.SetActive(false);
        }
        tmpRetScene = retScene;
        // Clears the static value so that a later scene does not reuse it.
        retScene = "";
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Sends the stored scene name to the shared UI as the next scene.
    /// </summary>
    public void ReturnScene(CommonUI commonUI)
    {
        commonUI.nextscene = tmpRetScene;
        retScene = "";
    }

    public void SetReturnScene()
    {
        retScene = SceneManager.GetActiveScene().name;
        tmpRetScene = retScene;
    }
}
