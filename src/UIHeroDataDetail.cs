/*
 * Shows three hero detail texts in a scroll panel that can be shown or hidden.
 */
using UnityEngine;

public class UIHeroDataDetail : MonoBehaviour 
{
	public UIPanel DetailScrollPanel;
	public SpringPanel DetailSpringPanel;
	public UILabel DetailIntroduction;
	public UILabel DetailAbility;
	public UILabel DetailAttr;
	
	public void Init(string intro, string ability, string attr, int depth)
	{
		DetailIntroduction.text = intro;
		DetailAbility.text = ability;
		DetailAttr.text = attr;
		DetailScrollPanel.depth = depth;

		// Resize runs 0.1 seconds later to refit label colliders to the new text; SetAttr changes
		// text without calling it.
		Invoke("Resize", 0.1f);
	}
	
	public void SetAttr(string attr)
	{
		DetailAttr.text = attr;
	}
	
	private void Resize()
	{
		DetailIntroduction.ResizeCollider();
		DetailAbility.ResizeCollider();
		DetailAttr.ResizeCollider();
	}

	public void ShowPanel()
	{
		DetailScrollPanel.gameObject.SetActiveSafe (true);
	}

	public void HidePanel()
	{
		DetailScrollPanel.gameObject.SetActiveSafe (false);
	}
}
