using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class IPhoneXPositionScript : MonoBehaviour {

    public enum Type { Position, localPosition, AnchoredPosition };
    public enum ChangeType { AddPos, SetPos };

    public bool debug = false;
    public Type type;
    public ChangeType changeType;
    public int posX;
    public int posY;

    RectTransform RT;

    void Start() {
#if UNITY_EDITOR
        RT = this.GetComponent<RectTransform>();
#endif
    }
    // Update is called once per frame
    void Update () {
        //エディタでのみ実行
#if UNITY_EDITOR
        if (debug == false) return;

        switch (type)
        {
            case Type.Position:
                PositionFunc();
                break;
            case Type.localPosition:
                LocalPositionFunc();
                break;
            case Type.AnchoredPosition:
                AnchoredPositionFunc();
                break;
        }
#endif
    }

    void PositionFunc()
    {
        switch (changeType) {
            case ChangeType.AddPos:  this.transform.AddPosition(posX, posY, 0); break;
            case ChangeType.SetPos:  this.transform.SetPosition(posX, posY,this.transform.position.z);break;
        }
    }

    void LocalPositionFunc()
    {
        switch (changeType)
        {
            case ChangeType.AddPos: this.transform.AddLocalPosition(posX, posY, 0); break;
            case ChangeType.SetPos: this.transform.SetLocalPosition(posX, posY, this.transform.localPosition.z); break;
        }
    }

    void AnchoredPositionFunc()
    {
        switch (changeType)
        {
            case ChangeType.AddPos: RT.AddAnchoredPosition(posX, posY); break;
            case ChangeType.SetPos: RT.SetAnchoredPosition(posX, posY); break;
        }
    }

}
