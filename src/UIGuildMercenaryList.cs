/*
 * Window listing the player's heroes six per row, so one can be picked for a mercenary slot.
 * _CreateIcon keeps only heroes whose id equals their data main id, stores the slot and sets up
 * the wrap content. Each shown cell gets the slot and a callback that copies the cell's new
 * mercenary into _merhero, invokes _addHero and closes the window. Initialize sets the scroll
 * panel one depth above the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildMercenaryList : CUIWindow {

	public UIScrollView _scrollview;
	public UIWrapContent _grid;
	public Mercenary _merhero;
	public System.Action _addHero;
	public int _slot = new int();
	
	private List<Hero> _herolist = new List<Hero>();

	public override void Initialize ()
	{
		UIPanel _panel = _scrollview.GetComponent<UIPanel>();
		_panel.depth = this.Depth + 1;
	}
	
	public void _CreateIcon(int s)
	{ 
		// Keeps only heroes whose m_iHeroID equals m_HeroData.m_iDataMainID.
		for(var i = 0; i < Singleton<MainPlayer>.Instance.Heros.GetHeroLists().Count; i++)
		{
			if(Singleton<MainPlayer>.Instance.Heros.GetHeroLists()[i].m_iHeroID == Singleton<MainPlayer>.Instance.Heros.GetHeroLists()[i].m_HeroData.m_iDataMainID)
			{
				this._herolist.Add(Singleton<MainPlayer>.Instance.Heros.GetHeroLists()[i]);
			}
		}
		
		_slot = s;
		int listCount = _herolist.Count;
		
		// Three rows of six hold 18 heroes, so 18 or fewer disable scrolling; otherwise the scroll
		// view keeps its current state.
		if(listCount < 19)
		{
			this._scrollview.enabled = false;
		}
		
		// For example, 13 heroes give -2, so rows 0, -1 and -2 start at 0, 6 and 12, and the last
		// row shows one cell.
		this._grid.minIndex = 0 - (listCount / 6);
		this._grid.maxIndex = 0;
		
		this._grid.onInitializeItem = (go, Wrap, index) =>
		{
			List<UIGuildMercenaryHero> ctrl = new List<UIGuildMercenaryHero>(); 
			// The row must hold six UIGuildMercenaryHero cells, taken in hierarchy order, hidden
			// ones too: a row is filled again after its unused cells were hidden.
			go.gameObject.GetComponentsInChildren<UIGuildMercenaryHero>(true, ctrl);
			
			int i = 0;
			
			// Indices are zero or negative, so index -2 starts at hero 12.
			i = Mathf.Abs(index * 6);
			
			// 1
			if(listCount > i)
			{
				ctrl[0].gameObject.SetActiveSafe(true);
				ctrl[0].Setting(_herolist[i]);
				ctrl[0]._slot = _slot;
				// The closure captures this row's ctrl list, so the callback reads the _merhero of
				// the cell that was confirmed, which onclick sets before invoking it.
				ctrl[0]._addMercenary = () => 
				{
					_merhero = ctrl[0]._merhero;
					_addHero();
					// Closes only after _addHero, so the owner reads _merhero while the window is
					// still open.
					OnClose();
				};
			}
			else
			{
				ctrl[0].gameObject.SetActiveSafe(false);
			}
			// 2
			if(listCount > (i + 1))
			{
				ctrl[1].gameObject.SetActiveSafe(true);
				ctrl[1].Setting(_herolist[i + 1]);
				ctrl[1]._slot = _slot;
				ctrl[1]._addMercenary = () => 
				{
					_merhero = ctrl[1]._merhero;
					_addHero();
					OnClose();
				};
			}
			else
			{
				ctrl[1].gameObject.SetActiveSafe(false);
			}
			// 3
			if(listCount > (i + 2))
			{
				ctrl[2].gameObject.SetActiveSafe(true);
				ctrl[2].Setting(_herolist[i + 2]);
				ctrl[2]._slot = _slot;
				ctrl[2]._addMercenary = () => 
				{
					_merhero = ctrl[2]._merhero;
					_addHero();
					OnClose();
				};
			}
			else
			{
				ctrl[2].gameObject.SetActiveSafe(false);
			}
			// 4
			if(listCount > (i + 3))
			{
				ctrl[3].gameObject.SetActiveSafe(true);
				ctrl[3].Setting(_herolist[i + 3]);
				ctrl[3]._slot = _slot;
				ctrl[3]._addMercenary = () => 
				{
					_merhero = ctrl[3]._merhero;
					_addHero();
					OnClose();
				};
			}
			else
			{
				ctrl[3].gameObject.SetActiveSafe(false);
			}
			// 5
			if(listCount > (i + 4))
			{
				ctrl[4].gameObject.SetActiveSafe(true);
				ctrl[4].Setting(_herolist[i + 4]);
				ctrl[4]._slot = _slot;
				ctrl[4]._addMercenary = () => 
				{
					_merhero = ctrl[4]._merhero;
					_addHero();
					OnClose();
				};
			}
			else
			{
				ctrl[4].gameObject.SetActiveSafe(false);
			}
			// 6
			if(listCount > (i + 5))
			{
				ctrl[5].gameObject.SetActiveSafe(true);
				ctrl[5].Setting(_herolist[i + 5]);
				ctrl[5]._slot = _slot;
				ctrl[5]._addMercenary = () => 
				{
					_merhero = ctrl[5]._merhero;
					_addHero();
					OnClose();
				};
			}
			else
			{
				ctrl[5].gameObject.SetActiveSafe(false);
			}
		};
		
		// Reset makes the wrap content fill its rows through the handler just set.
		_grid.Reset();
	}
	
	public override string GetPath()
	{ 
		return ("UILocal/Prefabs/Guild/UIGuildMercenaryList"); 
	}
	
	/// <summary>
	/// Closes the window and returns true.
	/// </summary>
	public override bool OnUndo()
	{
		OnClose();
		return (true);
	}
}
