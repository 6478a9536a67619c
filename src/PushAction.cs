using UnityEngine;
/// <summary>
/// JP26移行用のActionButtonEventClass
/// </summary>
public class PushAction : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
