/*
 * A menu button that stores its index and function name, sets its label text, and shows or hides a
 * highlight sprite and its own object.
 */
using UnityEngine;

public class Rank_Menu : MonoBehaviour {

    public GameObject self;
    public UILabel L_ButtonName;
    public UISprite S_ButtonLight;
    public UIButton Btn;
    public int ButtonNum;
    public string mFunctionName;

    public void InitButton(int num)
    {
        ButtonNum = num;
    }

    public void IsClick(bool _isClick)
    {
        // Only the light sprite is toggled; the label and button are left as they are.
        S_ButtonLight.gameObject.SetActiveSafe(_isClick);
    }

    public void SetName(string _Name)
    {
        L_ButtonName.text = _Name;
    }

    public void Show()
    {
        self.gameObject.SetActiveSafe(true);
    }

    public void Hide()
    {
        self.gameObject.SetActiveSafe(false);
    }
}
