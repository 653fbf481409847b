/*
 * Lays out one stage's map of level nodes. It fills the level and checkpoint nodes in LevelList
 * with the stage's level IDs in table order, decides whether each node is open, cleared or locked,
 * and draws the connecting lines. Init does all of this and leaves LastLevel at the newest node it
 * opened. When the unlock effect is requested, Init closes that node again and locks the guide;
 * showpass then grows the lines up to it before showBreakCP or showBreakLevel plays the break
 * effect and showArrow points at it. setSfx separately moves masked child textures to a soft-clip
 * material after the first frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleStageInfo : MonoBehaviour 
{
	public int StageID;

	/// <summary>
	/// Nodes of the map in path order; Line entries are the connectors between level and checkpoint
	/// nodes and never take a level ID.
	/// </summary>
	public UILevel[] LevelList;

	public UISprite endLine;

	/// <summary>
	/// Newest node opened for play: each call to battleCPOpen or battleLevelOpen overwrites it, so
	/// after Init it is the last such node in LevelList order.
	/// </summary>
	public UILevel LastLevel;

	private string opensprite = "ID_UI_p28";

	private string hidesprite = "ID_UI_p27";

	private string openline = "ID_UI_p30";

	private string hideline = "ID_UI_p29";

	private string resoursepath = "Texture/Icon/";

	private string openLinesprite = "ID_UI_p177_a";

	private GameObject useStage;

	public CUIWindow uiwindow;

	/// <summary>
	/// True while Init holds NewGuide locked for the unlock animation; showArrow releases it when
	/// it adds the arrow.
	/// </summary>
	private bool lockall = false;

	private Game.BattleType stagetype = Game.BattleType.Normal;

	/// <summary>
	/// LevelList indexes of the nodes that received a level ID, in order; used to find the line
	/// range between the previous node and LastLevel.
	/// </summary>
	private List<int> levelcount = new List<int>();

	/// <summary>
	/// Exclusive end index for showpass: lines before it are animated.
	/// </summary>
	private int newcount;

	/// <summary>
	/// Start index for showpass and, after Init, the highest LevelList index whose lines are drawn
	/// open at once.
	/// </summary>
	private int oldcount;

	public GameObject LevelObj;

	public GameObject CpObj;

	/// <summary>
	/// Prefab for the locked-level effect, cast to GameObject when instantiated.
	/// </summary>
	public object CloseObj;

	/// <summary>
	/// Whether the unlock animation should run; showBreakCP and showBreakLevel clear it once it has
	/// played.
	/// </summary>
	private bool showbreak = false;

	private GameObject arrow;

	/// <summary>
	/// Set by a guide button's target callback; once set, showArrow adds no arrow.
	/// </summary>
	private bool newguide;
	
	/// <summary>
	/// Builds every node's state for StageID. showbreakSFX requests the unlock animation for
	/// LastLevel; a non-zero LevelID puts a finger effect on the matching level and suppresses the
	/// arrow.
	/// </summary>
	public void Init(bool showbreakSFX, int LevelID = 0)
	{
		stagetype = BattleInfo.getLevelBattleType(StageID);

		useStage = transform.FindChild("stage").gameObject;

		if(showbreakSFX)
		{
			showbreak = true;
		}

		// Counts the nodes given an ID so far; right after the first assignment it equals 1, which
		// the branches below use to recognise the stage's first node.
		int stageindex = 0;

		List<int> levelidlist = new List<int>();

		levelidlist = sortLevelData();

		// The coroutine waits for the end of the frame before touching materials, so it does its
		// work after Init has returned.
		StartCoroutine(setSfx());

		for(int i = 0; i < LevelList.Length; i++) 
		{
			// When there are more nodes than level IDs, the extra nodes are skipped entirely,
			// including the state switch below.
			if(stageindex >= levelidlist.Count)
			{
				Debug.Log("levelidlist Count < LevelList[i]");
				continue;
			}

			// Lines never take an ID, and on Elite stages checkpoints don't either. For example,
			// with IDs [301, 302] and nodes Level, Line, CP, Level on an Elite stage, the two
			// Level nodes get 301 and 302.
			if(LevelList[i].Type != LevelType.Line && (stagetype != Game.BattleType.Elite || LevelList[i].Type != LevelType.CP))
			{
				LevelList[i].LevelID = levelidlist[stageindex];

				LevelList[i].GetComponent<UIButton>().tweenTarget = LevelList[i].gameObject;

				LevelList[i].ui = uiwindow;

				string name = CommonData.Instance.getSimpleLevelName(levelidlist[stageindex], false);

				if(LevelList[i].Levelcontent != null)
				{
					// Elite names are prefixed with an NGUI colour tag.
					LevelList[i].Levelcontent.text = (stagetype == Game.BattleType.Elite) ? ("[00FF00]" + name) : name;
				}

				levelcount.Add(i);

				if(LevelID != 0 && LevelList[i].LevelID == LevelID)
				{
					NGUITools.AddChild(LevelList[i].gameObject, Resources.Load("UILocal/SFX/UI_finger03_sfx") as GameObject);
				}

				// All effects start hidden; the branches below turn on only the ones the node's
				// state needs.
				if(LevelList[i].breakSFX != null )
					LevelList[i].breakSFX.SetActiveSafe(false);

				if(LevelList[i].closeSFX != null )
					LevelList[i].closeSFX.SetActiveSafe(false);

				if(LevelList[i].CPBreakSFX != null )
					LevelList[i].CPBreakSFX.SetActiveSafe(false);

				if(LevelList[i].CPopenSFX != null )
					LevelList[i].CPopenSFX.SetActiveSafe(false);

				if(LevelList[i].loopSFX != null )
					LevelList[i].loopSFX.SetActiveSafe(false);

				stageindex = stageindex + 1;
			}

			
			// Whether the node's guide button is enabled; it is set only for nodes that end up
			// open or cleared.
			bool newbutton = false;
			
			switch(LevelList[i].Type)
			{
			case LevelType.CP:
				// Elite checkpoints always show closed and also skip the guide button, because
				// continue jumps straight to the next node.
				if(stagetype == Game.BattleType.Elite)
				{
					LevelList[i].CPcloseSprite.SetActiveSafe(true);
					continue;
				}

				// When IsGM is true, the checkpoint is opened and made clickable without any
				// progress checks.
				if(Singleton<MainPlayer>.Instance.IsGM())
				{
					LevelList[i].CPopenSprite.SetActiveSafe(true);
					LevelList[i].collider.enabled  = true;
					newbutton = true;
				}
				else
				{
					// With no progress recorded for this battle type, only the stage's first node
					// opens. Otherwise a node opens if it is the first and unplayed, is shown open
					// if it has a record, or opens if the level named in its OpenLevelSet column
					// has a record.
					if(Singleton<MainPlayer>.Instance.stageindex[stagetype].Count == 0)
					{
						if(stageindex == 1)
						{
							battleCPOpen(LevelList[i]);

							newbutton = true;
						}
						else
						{
							LevelList[i].CPcloseSprite.SetActiveSafe(true);
						}
					}
					else if(stageindex == 1 && Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) == null)
					{
						battleCPOpen(LevelList[i]);

						newbutton = true;
					}
					else if(Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) != null)
					{
						// Played checkpoint: the open sprite is shown, but its collider is not
						// enabled here.
						LevelList[i].CPopenSprite.SetActiveSafe(true);
					}
					else if(Singleton<MainPlayer>.Instance.GetStageRecord(CommonData.Instance.mLevelTable.GetValue<int>(LevelList[i].LevelID, "OpenLevelSet", 0)) != null &&
					        Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) == null)
					{
						battleCPOpen(LevelList[i]);

						newbutton = true;
					}
					else
					{
						LevelList[i].CPcloseSprite.SetActiveSafe(true);
						LevelList[i].CPopenSprite.SetActiveSafe(false);
					}
				}
				break;
			case LevelType.Level:
				if(Singleton<MainPlayer>.Instance.IsGM())
				{
					LevelList[i].loopSFX.SetActiveSafe(true);
					LevelList[i].collider.enabled  = true;
					newbutton = true;
				}
				else
				{
					// The reward slot previews the first-clear drop until the level has a record,
					// and the regular drop after that.
					if(LevelList[i].itemslot != null)
					{
						string item = string.Empty;
						
						if(Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) == null)
						{
							item = CommonData.Instance.mLevelTable.GetValue<string>(LevelList[i].LevelID,"DropTargetFirst",null);
						}
						else
						{
							item = CommonData.Instance.mLevelTable.GetValue<string>(LevelList[i].LevelID,"DropTarget",null);
						}
						
						LevelList[i].itemslot.SetItem(new Item(item,1),false, ItemSlotType.None, true);
						
						LevelList[i].itemslot.ItemAmount.gameObject.SetActiveSafe(false);
					}

					// Locked levels get the close effect once; the null check prevents a second
					// instance when closeSFX already exists.
					if(!Singleton<MainPlayer>.Instance.IsLevelOpen(LevelList[i].LevelID) && LevelList[i].closeSFX == null)
					{
						GameObject closeSfx = NGUITools.AddChild(LevelList[i].gameObject, CloseObj as GameObject);

						LevelList[i].closeSFX = closeSfx;
					}

					if(Singleton<MainPlayer>.Instance.stageindex[stagetype].Count == 0)
					{
						if(stageindex == 1)
						{
							battleLevelOpen(LevelList[i]);
							
							newbutton = true;
						}
						else
						{
							if(LevelList[i].closeSFX == null)
							{
								GameObject closeSfx = NGUITools.AddChild(LevelList[i].gameObject, CloseObj as GameObject);

								LevelList[i].closeSFX = closeSfx;
							}
						}
					}
					else if(stageindex == 1 && Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) == null)
					{
						battleLevelOpen(LevelList[i]);
						
						newbutton = true;
					}
					else if(Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) != null)
					{
						LevelList[i].loopSFX.SetActiveSafe(true);

						// Shows the star holder, then places stars by rank: rank 1 shows only the
						// third star raised by 10; rank 2 shows the first two moved 5 toward each
						// other; rank 3 shows all three; any other rank shows none.
						LevelList[i].RankStar[0].transform.parent.gameObject.SetActiveSafe(true);
						int rank = Singleton<MainPlayer>.Instance.GetStageRecordData(LevelList[i].LevelID,"Rank");

						if(rank > 0)
						{
							switch(rank)
							{
							case 1:
								LevelList[i].RankStar[2].gameObject.SetActiveSafe(true);
								LevelList[i].RankStar[2].transform.localPosition = new Vector3(
									LevelList[i].RankStar[2].transform.localPosition.x,
									LevelList[i].RankStar[2].transform.localPosition.y + 10, 
									LevelList[i].RankStar[2].transform.localPosition.z);
								break;
							case 2:
								LevelList[i].RankStar[0].gameObject.SetActiveSafe(true);
								LevelList[i].RankStar[0].transform.localPosition = new Vector3(
									LevelList[i].RankStar[0].transform.localPosition.x + 5, 
									LevelList[i].RankStar[0].transform.localPosition.y, 
									LevelList[i].RankStar[0].transform.localPosition.z);
								LevelList[i].RankStar[1].gameObject.SetActiveSafe(true);
								LevelList[i].RankStar[1].transform.localPosition = new Vector3(
									LevelList[i].RankStar[1].transform.localPosition.x - 5, 
									LevelList[i].RankStar[1].transform.localPosition.y, 
									LevelList[i].RankStar[1].transform.localPosition.z);
								break;
							case 3:
								for(int j = 0; j < rank; j++)
								{
									LevelList[i].RankStar[j].gameObject.SetActiveSafe(true);
								}
								break;
							}
						}


						// Cleared levels stay clickable, but they do not become LastLevel.
						LevelList[i].collider.enabled = true;
						
						newbutton = true;
					}
					else if(Singleton<MainPlayer>.Instance.GetStageRecord(CommonData.Instance.mLevelTable.GetValue<int>(LevelList[i].LevelID, "OpenLevelSet", 0)) != null &&
					        Singleton<MainPlayer>.Instance.GetStageRecord(LevelList[i].LevelID) == null)
					{
						battleLevelOpen(LevelList[i]);
						
						newbutton = true;
					}

				}
				break;
			}

			// Each non-line node gets a guide button keyed by its level ID, enabled only when
			// newbutton was set.
			if(LevelList[i].Type != LevelType.Line)
			{
				NewGuideButton btn0 = NewGuideButton.AddNewGuideButton(LevelList[i].gameObject, "Stage", string.Empty, LevelList[i].LevelID.ToString(), null, true);
				// When the guide targets this node, newguide prevents any later arrow and the
				// current arrow is hidden.
				btn0.m_fnOnTarget = delegate()
				{
					newguide = true;

					if(arrow != null)
						arrow.SetActiveSafe(false);
				};
				btn0.EnableButton(newbutton);
			}
		}

		// Default: lines up to the last ID-bearing node are open, which means every line before
		// it.
		oldcount = levelcount[levelcount.Count - 1];

		// Locates LastLevel among the ID-bearing nodes. Example: levelcount [0, 2, 4] with
		// LastLevel at index 4 and showbreak set gives oldcount 2 and newcount 4, so the line at 1
		// opens now and showpass animates index 3. Without showbreak, only lines up to LastLevel
		// open.
		if(LastLevel != null)
		{
			int count = levelcount.Count;

			for(int i = 0;i < count;i++)
			{
				if(LevelList[levelcount[i]].LevelID == LastLevel.LevelID)
				{
					if(i != 0 && showbreak)
					{
						newcount = levelcount[i];
						oldcount = levelcount[i - 1];
					}
					else
					{
						// For the first node of an Elite stage, the animation runs from index 0 up
						// to it.
						if(i == 0 && stagetype == Game.BattleType.Elite)
						{
							oldcount = 0;
							newcount = levelcount[i];
						}
						else
						{
							oldcount = levelcount[i];
						}
					}
				}
			}
		}

		// Lines at or before oldcount are drawn open; later lines keep their sprite.
		for(int i = 0 ; i < LevelList.Length ; i ++ )
		{
			if(LevelList[i].Type == LevelType.Line && i <= oldcount)
			{
				LevelList[i].LineSprite.spriteName = openLinesprite;
			}
		}

		if(LastLevel != null)
		{
			// For the unlock animation, LastLevel is first reset to its locked look so the break
			// effect can reopen it; the guide stays locked until showArrow runs.
			if(showbreak)
			{
				Singleton<NewGuide>.Instance.LockAll();
				lockall = true;

				if(LastLevel.Type == LevelType.CP)
				{
					LastLevel.CPcloseSprite.SetActiveSafe(true);

					LastLevel.CPopenSprite.SetActiveSafe(false);
				}
				else if(LastLevel.Type == LevelType.Level)
				{
					if(LastLevel.loopSFX != null)
						LastLevel.loopSFX.SetActiveSafe(false);

					GameObject close = NGUITools.AddChild(LastLevel.gameObject, CloseObj as GameObject);

					LastLevel.closeSFX = close;
				}

				StartCoroutine(showpass());
			}
			else//獲得末關地圖位置
			{
				// When a LevelID was given, no arrow is shown.
				if(LevelID == 0)
					StartCoroutine(showArrow(LastLevel));
			}
		}
	}

	/// <summary>
	/// Points the arrow at prent after second seconds. A non-zero delay comes from the break
	/// effects: it first shows an alert and waits one more second. Nothing is added once newguide
	/// is set, and lockall is only released on the path that adds the arrow.
	/// </summary>
	private IEnumerator showArrow(UILevel prent, float second = 0f)
	{
		yield return new WaitForSeconds(second);

		if(second > 0)
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20021"));
			
			yield return new WaitForSeconds(1f);
		}

		if(!newguide)
		{
			arrow = NGUITools.AddChild(prent.gameObject, Resources.Load("UILocal/Prefabs/Battle/Arrow") as GameObject);
			
			if(arrow != null)
				arrow.transform.localScale = new Vector3(0.7f,0.7f,0.7f);

			// The break effect is hidden once the arrow appears.
			switch(prent.Type)
			{
			case LevelType.CP:
				if(prent.CPBreakSFX != null )
					prent.CPBreakSFX.SetActiveSafe(false);
				break;
			case LevelType.Level:
				if(prent.breakSFX != null )
					prent.breakSFX.SetActiveSafe(false);
				break;
			}

			if(lockall)
			{
				Singleton<NewGuide>.Instance.UnlockAll();
				
				lockall = false;
			}
		}
	}

	/// <summary>
	/// Replaces the material of each child UITexture using the masked transparent shader with one
	/// new soft-clip material. Its textures are copied from the first match only, so every replaced
	/// texture shares that match's _MainTex and _AlphaTex.
	/// </summary>
	private IEnumerator setSfx()
	{
		yield return new WaitForEndOfFrame();

		List<UITexture> texturelist = new List<UITexture>();

		GetComponentsInChildren<UITexture>(texturelist);

		Shader scrollIcon = Shader.Find("Custom/MaskClipShader (SoftClip)");

		Material mat = new Material(scrollIcon);

		int max  = texturelist.Count;
		
		int i = 0;
		
		while(i < max)
		{			
			if(texturelist[i].material != null && texturelist[i].material.shader.name == "Custom/Unlit/Transparent Colored with mask")
			{
				if(mat.mainTexture == null)
				{
					Texture t1 = texturelist[i].material.GetTexture("_MainTex");
					
					Texture t2 = texturelist[i].material.GetTexture("_AlphaTex");
					
					mat.SetTexture("_MainTex",t1);
					mat.SetTexture("_AlphaTex",t2);
				}
				
				texturelist[i].material = mat;
			}
			
			++i;
		}
	}

	/// <summary>
	/// Disables the collider of every non-line child node, so only the nodes Init opens are
	/// clickable. It then returns this stage's level IDs from the table, ordered by LevelOrder. IDs
	/// are taken strictly between StageID*100 and StageID*100+100; for StageID 3 that is 301 to
	/// 399.
	/// </summary>
	private List<int> sortLevelData()
	{
		#region UILevel
		List<UILevel> uilevellist = new List<UILevel>();

		GetComponentsInChildren<UILevel>(uilevellist);

		for(int i = 0, max = uilevellist.Count; i < max; i++)
		{
			if(uilevellist[i].Type != LevelType.Line)
				uilevellist[i].collider.enabled = false;
		}
		#endregion
		
		#region LevelID
		List<Dictionary<string,int>> ll = new List<Dictionary<string, int>>();
		foreach(int levelid in CommonData.Instance.mLevelTable.GetIDList())
		{
			if(levelid > StageID * 100 && levelid < StageID * 100+100)
			{
				Dictionary<string,int> level = new Dictionary<string, int>();
				level.Add("LevelID", levelid);
				level.Add("LevelOder", CommonData.Instance.mLevelTable.GetValue<int>(levelid, "LevelOrder", 0));
				ll.Add(level);
			}
		}

		// Sorts ascending by LevelOrder; a missing value reads as 0 and sorts first.
		ll.Sort(delegate(Dictionary<string,int> x, Dictionary<string,int> y)
		        {
			return x["LevelOder"] - y["LevelOder"];
		});
		List<int> nl = new List<int>();
		for(int i = 0; i < ll.Count; i++)
		{
			nl.Add(ll[i]["LevelID"]);
		}
		#endregion

		return nl;
	}

	/// <summary>
	/// Plays the checkpoint unlock: adds the break effect, switches LastLevel from the closed to
	/// the open sprite, shows or creates the loop effect, plays the sound and shows the arrow after
	/// 1.6 seconds. Clearing showbreak marks the animation as done.
	/// </summary>
	private void showBreakCP(UILevel ui)
	{
		showbreak = false;
		
		object sfx = Resources.Load("UILocal/Prefabs/Battle/sfx_CP_Break");
		GameObject CPbreak = NGUITools.AddChild(ui.gameObject, sfx as GameObject);

		ui.CPBreakSFX = CPbreak;
		
		LastLevel.CPcloseSprite.SetActiveSafe(false);
		LastLevel.CPopenSprite.SetActiveSafe(true);
		
		if(ui.CPopenSFX == null)
		{	
			object sfx1 = Resources.Load("UILocal/Prefabs/Battle/sfx_CP_Loop");
			GameObject loop = NGUITools.AddChild(ui.gameObject, sfx1 as GameObject);
			ui.CPopenSFX = loop;
		}
		else
		{
			ui.CPopenSFX.SetActiveSafe(true);
		}
		
		Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_StageMap_CPopen", 0, false);

		StartCoroutine(showArrow(ui, 1.6f));
	}
	
	/// <summary>
	/// Level counterpart of showBreakCP: adds the break effect, turns the loop effect on, hides the
	/// close effect, plays the sound and shows the arrow after a delay.
	/// </summary>
	private void showBreakLevel(UILevel ui)
	{
		showbreak = false;
		
		object sfx = Resources.Load("UILocal/Prefabs/Battle/sfx_Break_Level");
		GameObject breaksfx = NGUITools.AddChild(ui.gameObject, sfx as GameObject);
		
		ui.breakSFX = breaksfx;
		
		LastLevel.loopSFX.SetActiveSafe(true);
		
		LastLevel.closeSFX.SetActiveSafe(false);
		
		Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_StageMap_Levelopen", 0, false);
		
		StartCoroutine(showArrow(ui, 1.6f));
	}

	/// <summary>
	/// Opens a checkpoint as the newest playable node: shows the open sprite, creates the loop
	/// effect once and reuses it afterwards, enables the collider and makes the node LastLevel.
	/// </summary>
	private void battleCPOpen(UILevel level)
	{
		level.CPopenSprite.SetActiveSafe(true);
		
		if(level.CPopenSFX == null)
		{	
			object sfx1 = Resources.Load("UILocal/Prefabs/Battle/sfx_CP_Loop");
			GameObject loop = NGUITools.AddChild(level.gameObject, sfx1 as GameObject);
			level.CPopenSFX = loop;
		}
		else
		{
			level.CPopenSFX.SetActiveSafe(true);
		}
		
		LastLevel = level;
		
		level.collider.enabled = true;
	}

	/// <summary>
	/// Same as battleCPOpen for a level node, using its existing loopSFX.
	/// </summary>
	private void battleLevelOpen(UILevel level)
	{
		level.loopSFX.SetActiveSafe(true);
				
		LastLevel = level;
		
		level.collider.enabled = true;
	}

	/// <summary>
	/// Grows the connecting lines one step per interval, 0.07 s or 0.03 s on Elite. Each Line
	/// between oldcount and newcount is scaled from half size to full over the interval and given
	/// the open sprite; then LastLevel's break effect plays. Example: oldcount 2 and newcount 4 on
	/// a normal stage take two steps, 0.14 s.
	/// </summary>
	private IEnumerator showpass()
	{
		float wait = 0.07f;

		if(stagetype == Game.BattleType.Elite)
		{
			wait = 0.03f;
		}

		while(oldcount < newcount)
		{
			if(LevelList[oldcount].Type == LevelType.Line)
			{
				LevelList[oldcount].transform.localScale = new Vector3(0.5f,0.5f,0.5f);

				TweenScale.Begin(LevelList[oldcount].gameObject,wait,Vector3.one);

				LevelList[oldcount].LineSprite.spriteName = openLinesprite;
			}

			oldcount = oldcount + 1;

			yield return new WaitForSeconds(wait);
		}


		if(LastLevel.Type == LevelType.CP)
		{
			showBreakCP(LastLevel);
		}
		else if(LastLevel.Type == LevelType.Level)
		{
			showBreakLevel(LastLevel);
		}
	}
}
