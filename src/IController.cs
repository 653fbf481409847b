/*
 * Abstract base for pooled scene actors that other code reaches through one shared surface:
 * position, facing, collision shape, camp, health and AI control are declared here and supplied by
 * subclasses. The concrete parts are a lazily cached transform, a collider-radius fallback, and
 * two protected grid searches. Subclasses can call these searches from their path-find overrides;
 * the base versions of those overrides return null.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class IController : PoolUnit
{
	protected Transform _UnityTransform;
	public IController Target;
	public NetworkRemoteCharacter networking;

	/// <summary>
	/// Stores the component's transform on first read, so later reads reuse the cached reference
	/// instead of fetching it again.
	/// </summary>
	public virtual Transform UnityTransform
	{
		get
		{
			if (_UnityTransform == null)
				_UnityTransform = transform;
			return _UnityTransform;
		}
	}

	public abstract Influence Influence { get; }

	public abstract bool IsDead { get; }

	public abstract CharacterAttribute CharAttr { get; }

	public EICtrlType eICtrlType { get; set; }

	public abstract CollisionShape Shape { get; }

	public abstract ShapeTypes ShapeType { get; }

	public abstract Vector3 Position { get; set; }

	public abstract Vector3 Face { get; set; }

	public abstract float ColliderRadius { get; }

	/// <summary>
	/// Falls back to ColliderRadius unless a subclass overrides it with its own radius.
	/// </summary>
	public virtual float WorldBossFlyItemColliderRadius
	{
		get
		{
			return ColliderRadius;
		}
	}

	public abstract Vector3 BoxSize { get; }

	public abstract bool CanInterAct { get; set; }

	public abstract Vector3 FindTargetPosition(IController charCtrl);

	public abstract Vector3 TargetPosition(IController charCtrl);

	public abstract bool InterAct(InterActiveInfo info);

	public abstract void UpdateComponents();

	public abstract void ResetToWait();

	public abstract Transform TGP { get; }

	public abstract Transform BTGP { get; set; }

	public abstract void SetAIEnable(bool bEnable);
	public abstract void ResetAI();

	public abstract CampType Camp { get; set; }

	public abstract HUDPoolObject HUDObject { get; set; }

	public abstract void SetHP(int HP);

	public abstract bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score);
	/// <summary>
	/// Empty in the base; subclasses that keep AI targets or warnings may override these.
	/// </summary>
	public virtual void ClearAITarget(IController iCtrl) { }

	public virtual void AddAIWarning(ref AIWarning.Data warningData) { }

	/// <summary>
	/// Base returns null, meaning no grid; overrides can pass their grid lists to the protected
	/// helpers below.
	/// </summary>
	public virtual Grid GetPathFindNearsetGrid(Grid from)
	{
		return null;
	}

	public virtual Grid GetPathFindRandomGrid(Grid from)
	{
		return null;
	}
	#region GetPathFindGrid
	/// <summary>
	/// Picks the empty grid in from's zone whose PathFindPos lies closest to the centre of
	/// from.Bound, comparing squared distances. AllGridsOutDobj is searched only when
	/// AllGridsInDobj yields nothing, so an in-list grid at squared distance 9 still wins over an
	/// out-list grid at 1. Returns null when neither list has a match.
	/// </summary>
	protected Grid _GetPathFindNearsetGrid(Grid from, List<Grid> AllGridsInDobj, List<Grid> AllGridsOutDobj)
	{
		Grid result = null;
		float minDis = Mathf.Infinity;
		for (int i = 0; i < AllGridsInDobj.Count; i++)
		{
			Grid grid = AllGridsInDobj[i];
			if (!grid.IsEmpty)
				continue;

			if (grid.zone != from.zone)
				continue;

			Vector3 diff = grid.PathFindPos - from.Bound.center;
			float sqrMag = diff.sqrMagnitude;
			if (sqrMag < minDis)
			{
				minDis = sqrMag;
				result = grid;
			}
		}

		if (result != null)
			return result;

		for (int i = 0; i < AllGridsOutDobj.Count; i++)
		{
			Grid grid = AllGridsOutDobj[i];
			if (!grid.IsEmpty)
				continue;

			if (grid.zone != from.zone)
				continue;

			Vector3 diff = grid.PathFindPos - from.Bound.center;
			float sqrMag = diff.sqrMagnitude;
			if (sqrMag < minDis)
			{
				minDis = sqrMag;
				result = grid;
			}
		}
		return result;
	}

	/// <summary>
	/// Counts the empty grids in from's zone, draws a start index in [0, count), then walks forward
	/// to the first qualifying grid at or after it. For example, with 3 qualifying grids the start
	/// is 0, 1 or 2.
	/// </summary>
	protected Grid _GetPathFindRandomGrid(Grid from, List<Grid> AllGridsInDobj)
	{
		int Grids = 0;
		for (int i = 0; i < AllGridsInDobj.Count; i++)
		{
			Grid grid = AllGridsInDobj[i];
			if (!grid.IsEmpty)
				continue;

			if (grid.zone != from.zone)
				continue;

			Grids++;
		}

		// Fewer than start-index matches can lie before the start, so when count is above zero the
		// walk always reaches a match; null comes back only when no grid qualifies.
		if (Grids > 0)
		{
			int RandomIndex = UnityEngine.Random.Range(0, Grids);
			while (!AllGridsInDobj[RandomIndex].IsEmpty || AllGridsInDobj[RandomIndex].zone != from.zone)
			{
				RandomIndex++;
				if (RandomIndex >= AllGridsInDobj.Count)
					return null;
			}

			return AllGridsInDobj[RandomIndex];
		}
		else
			return null;
	}
	#endregion

	public virtual void ChangeShaderForOption() { }

	/// <summary>
	/// Base reports 0; moving subclasses override this with their own speed.
	/// </summary>
	public virtual float GetMoveSpeed()
	{
		return 0f;
	}
}
