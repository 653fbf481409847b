/*
 * Shows a sort-choice popup: Init marks the current sort's button and wires every button to close
 * the window, then report its array index as the chosen HeroSortType.
 */
using UnityEngine;

public class UIHeroSort : CUIWindow
{
	public enum HeroSortType
	{
		eLevel = 0,
		eStar,
		eRank,
		ePower,
		eSTR,
		eAGI,
		eINT,
		eVIT,
	}

	public UIButton[] m_SortButtons;

	private HeroSortType m_eType = HeroSortType.ePower;

	public void Init(HeroSortType eType, System.Action<HeroSortType> onClick)
	{
		m_eType = eType;

		// Button order must match the enum values, since the enum indexes the array.
		m_SortButtons[(int)m_eType].normalSprite = "ID_button_p03";

		for (int i = 0; i < m_SortButtons.Length; i++)
		{			
			SetButton(i, onClick);
		}
	}

	private void SetButton(int i, System.Action<HeroSortType> onClick)
	{
		// Taking i as a parameter gives each button its own copy.
		m_SortButtons[i].onClick.Add(new EventDelegate(() => 
		{
			OnClose();

			if (onClick != null)
			{
				onClick((HeroSortType)i);
			}
		}));
	}

	public override void Initialize()
	{
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/UIHeroSort";
	}

	public override bool OnUndo()
	{
		// Returning true reports the undo as handled.
		OnClose();
		return true;
	}

}
