/*
 * Builds a scrolling list of rank rows for a hero, from the hero's current rank up to its maximum.
 * Init sets up the panel and snaps it to its starting position, then RefreshPanel replaces the
 * rows.
 */
using UnityEngine;

public class UIHeroRankItemList : MonoBehaviour
{
	private Hero m_Hero;
	
	public UIPanel RankItemPanel;
	public SpringPanel RankItemSpringPanel;
	public UIGrid RankItemGrid;

	Vector3 RankItemPanelPos = Vector3.zero;
	
	public void Init(Hero hero, int depth)
	{
		m_Hero = hero;
        RankItemPanel.depth = depth;
        // Drag amount (0,0) puts the scroll view back at its start before the rows are built.
        RankItemPanel.GetComponent<UIScrollView>().SetDragAmount(0,0,true);
		RankItemPanelPos = RankItemPanel.transform.localPosition;
		// With maximum strength the spring panel moves to the saved position at once instead of
		// easing toward it.
		RankItemSpringPanel.strength = float.MaxValue;
		RankItemSpringPanel.target = RankItemPanelPos;
		RankItemSpringPanel.enabled = true;
		RefreshPanel(m_Hero);
	}
	
	public void RefreshPanel(Hero hero)
	{
		m_Hero = hero;
		
		// Old rows are destroyed before new ones are added so repeated refreshes do not stack
		// rows.
		UIHeroRankItem[] items = RankItemGrid.transform.GetComponentsInChildren<UIHeroRankItem>();
		foreach(UIHeroRankItem item in items)
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
		}
		
		GameObject itemResource = (GameObject)Resources.Load("UILocal/Common/HeroRankItem", typeof(GameObject));
		// One row per rank, bounds included: current rank 3 with a maximum of 12 gives 10 rows.
		for (int i = m_Hero.m_iRank; i <= m_Hero.MaxRank(); i++)
		{
			GameObject child = NGUITools.AddChild(RankItemGrid.gameObject, itemResource);
			UIHeroRankItem itemScript = child.GetComponent<UIHeroRankItem>();
			itemScript.Init(m_Hero, i);
			
		}
		// Enabling the grid lets it lay out the rows it just received.
		RankItemGrid.enabled = true;
	}
	
	public void ShowPanel()
	{
		RankItemPanel.gameObject.SetActiveSafe(true);
	}
	
	public void HidePanel()
	{
		RankItemPanel.gameObject.SetActiveSafe(false);
	}
}
