/*
 * Copies the current text of an input field into the Text label passed to Test.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldTest : MonoBehaviour
{
    public InputField InputText;

    //インプットフィールドの値を表示
    public void Test(Text text)
    {
        text.text = InputText.text;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
