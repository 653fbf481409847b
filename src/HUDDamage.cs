/*
 * Shows floating combat numbers such as damage, heals and scores as pooled label boards, and
 * releases them one at a time. Each Add method takes a board from a pool through GetEmptyBoard,
 * fills in its text, positions it over an owner transform, parents it and queues it. LateUpdate
 * starts at most one damage or score board per frame. Only on frames when none starts, it starts
 * one heal board, no sooner than 0.3 s after the previous heal. Started boards are updated every
 * frame until they report they are pooled, and are then dropped from the active list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDDamage : MonoBehaviour
{
	public enum Type { DAMAGE = 0, CRITICAL, HEALHP, HEALMP, HEALUC, SCORE, DEBUFF, ARMORRESIST, MAGICRESIST, COUNT }
	public static string[] animationName = new string[] {
		"damage_ball01", "damage_ball02", "damage_ball03", "damage_Critball01",
		"blue_source", "heal_ball", "magic_ball", "UC_ball", "damage_A", "damage_M"
	};
	
	/// <summary>
	/// FIFO of damage and score boards waiting to start; these take precedence over heal boards in
	/// LateUpdate.
	/// </summary>
	private Queue<Board> boardQueue = new Queue<Board>();
	private Queue<Board> healBoardQueue = new Queue<Board>();
	
	/// <summary>
	/// Boards whose animation has started; LateUpdate drives them and removes them once they are
	/// back in the pool.
	/// </summary>
	private BetterList<Board> boards = new BetterList<Board>();

	private const float healBoardDelayTime = 0.3f;
	/// <summary>
	/// Time.time value before which no further heal board may start.
	/// </summary>
	private float healBoardDelayTimer = 0;

	public GameObject ScoreFolder;
	
	/// <summary>
	/// Damage colours used only when the pc flag is set: magic damage gets the purple one, any
	/// other type gets the red one.
	/// </summary>
	Color magicDamageColor = new Color(200f / 255f, 50f / 255f, 200f / 255f);
	Color pcDamageColor = new Color(200f / 255f, 0f / 255f, 0f / 255f);
	void LateUpdate()
	{
		//update moving animation
		for (int i = 0; i < boards.size; i++)
		{
			// A pooled board is removed in place, and i is decremented so the element that shifts
			// into slot i is not skipped.
			if (boards[i].isPooled)	//pool release시 fix
			{
				boards.RemoveAt(i);
				--i;
			}
			else
			{
				boards[i].mUpdate();
			}
		}
		
		// Set when a damage or score board starts this frame, which holds heal boards back until a
		// later frame.
		bool bDamage = false;
		//update enqueued board
		if (boardQueue.Count > 0)
		{
			Board board = boardQueue.Dequeue();
			board.PlayAnimation();
			boards.Add(board);
			
			bDamage = true;
		}
		
		// Example: a heal that starts at Time.time 10.0 sets the timer to 10.3, so the next queued
		// heal waits until a frame after 10.3 that starts no damage board.
		if (!bDamage && healBoardQueue.Count > 0 && healBoardDelayTimer < Time.time)
		{
			healBoardDelayTimer = Time.time + healBoardDelayTime;
			
			Board board = healBoardQueue.Dequeue();
			board.PlayAnimation();
			boards.Add(board);
		}
	}
	
	public void AddDamageBar(bool bDamageResist, int iDamage, Transform pOwnerTrans, bool pc, EDamageType eDamageType, bool bCritical, bool MainPC )
	{
		// A resisted hit maps to MAGICRESIST or ARMORRESIST by damage type, and the critical flag
		// is ignored; otherwise the hit is CRITICAL or DAMAGE.
		HUDDamage.Type type = Type.DAMAGE;

		#region Board type
		if( bDamageResist )
		{
			if( eDamageType == EDamageType.Magic )
			{
				type = Type.MAGICRESIST;
			}
			else
			{
				type = Type.ARMORRESIST;
			}
		}
		else
		{
			if ( bCritical )
			{
				type = Type.CRITICAL;
			}
			else
			{
				type = Type.DAMAGE;
			}
		}
		#endregion

		// An empty pool yields null, and the hit then gets no label at all.
		Board board = GetEmptyBoard( type );
        if (board == null)
            return;
		if( bDamageResist )
		{
			// Resisted hits show a localized string instead of a number, and keep the prefab's
			// colour because the colour branch below is skipped.
			board.Append(Localization.Get( "UI20333" ));
			board.Enter();
		}
		else
		{
			// A negative iDamage appends no number, leaving only the optional "-" or an empty
			// text.
			if ( MainPC == true )
			{
				board.Append("-");
			}
			if (iDamage >= 0)
			{
				board.Append(iDamage);
			}
			
			board.Enter();
			
			if (pc)
				board.numLabel.color = eDamageType == EDamageType.Magic ? magicDamageColor : pcDamageColor;	//	magic 유저가 일으키는 마법데미지는 보라색 포함 다른 컬러는 빨간색
			else
				board.numLabel.color = Color.white;		//	몬스터가 일으키는 데미지는 전부 하얀색
		}
		
		// Boards stay invisible in the queue until LateUpdate calls PlayAnimation.
		board.InitPosUI(pOwnerTrans, true);
		board.transform.parent = transform;
		board.transform.localScale = Vector3.one;
		boardQueue.Enqueue(board);
	}

	public void AddHealBar( int heal, Transform pOwnerTrans, HUDDamage.Type inType )
	{
		// The caller chooses the heal type. The board goes to the throttled heal queue, so bursts
		// of heals appear at least 0.3 s apart.
		Board board = GetEmptyBoard( inType );
        if (board == null)
            return;
		board.Append("+");
		board.Append(heal);
		
		board.Enter();
		
		board.InitPosUI( pOwnerTrans, true );
		board.transform.parent = transform;
		
		healBoardQueue.Enqueue(board);
	}

	public void AddScore( int score, Transform pOwnerTrans )
	{
		Board board = GetEmptyBoard( HUDDamage.Type.SCORE );
        if (board == null)
            return;
		// A negative score leaves the board text empty.
		if (score >= 0)
		{
			board.Append("+");
			board.Append(score);
		}
		
		board.Enter();

		board.InitPosUI( pOwnerTrans, false );
		
		// Parented under ScoreFolder when that is assigned, otherwise under this HUD like the
		// other boards.
		board.transform.parent = ScoreFolder ? ScoreFolder.transform : transform;
		
		boardQueue.Enqueue(board);
	}
	
	/// <summary>
	/// SCORE boards come from the ScoreBoard pool, and every other type comes from the DamageBoard
	/// pool, both under the key "DamageText". Null is returned if the pool count is zero or Get2D
	/// gives nothing. Otherwise the object is tagged, moved to the GUI layer, renamed and Reset to
	/// the requested type.
	/// </summary>
	public static Board GetEmptyBoard(HUDDamage.Type type)
	{
		Board board;
		//ScoreBoard(Type.SCORE), DamageBoard(menaing it is NOT Type.SCORE)
		switch ( type )
		{
			case Type.SCORE:
			{
				if (NewObjectPool< ScoreBoard >.Instance.GetPoolCount ("DamageText") == 0)
					return null;
				
				board = NewObjectPool< ScoreBoard >.Instance.Get2D ("DamageText");
			}
				break;
			default:
			{
				if (NewObjectPool< DamageBoard >.Instance.GetPoolCount ("DamageText") == 0)
					return null;

				board = NewObjectPool< DamageBoard >.Instance.Get2D ("DamageText");
			}
				break;
		}

        //pooling object일경우 없을 수 있다.
        if (board == null)
            return null;
        
        var go = board.gameObject;
		go.tag = "SFX";
		go.layer = LayerMask.NameToLayer("GUI");
		go.name = "DamageText";
		board.Reset( type );
		return board;
	}

	/// <summary>
	/// Only empties the lists, so boards that were playing stop receiving mUpdate from this
	/// component.
	/// </summary>
	public void ClearQueue()
	{
		boardQueue.Clear();
		healBoardQueue.Clear();
		boards.Clear();
	}

    void OnDestroy() { MRelease.ClearAllObjectPoint(this); }
}
