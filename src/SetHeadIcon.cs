/*
 * Shows a fixed icon texture and, on click, opens a SelectIcon message naming the hero ID; Start
 * expects a UIButton on the same GameObject.
 */
using UnityEngine;

public class SetHeadIcon : MonoBehaviour
{
	public UITexture TextureCtrl;
	public Texture IconTexture;
	public int HeroID;
	
	UIButton button;
	
	void Start()
	{
		button = this.GetComponent<UIButton>();
		
		button.onClick.Add(new EventDelegate(() => {
			Singleton<CUIManager>.Instance.ShowMessage(string.Empty,"SelectIcon","this is " + HeroID.ToString(),null);
		}));
		
		TextureCtrl.mainTexture = IconTexture;
	}
}
