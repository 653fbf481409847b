/*
 * Finds walking routes over a zoned grid and trims them into straight-line waypoints, and also
 * holds helpers for ragdoll bone setup, random string picking, pause-aware particle playback and a
 * companion AI. Pathfind runs A* over Grid nodes in one shared BinaryHeap, writing a long path
 * from target back to start; GetNextShortPath then walks that list, keeping only points the
 * GridSystem sees an unobstructed line to. RagdollComponent snapshots a bone's collider,
 * rigidbody, joint and poses so they can be rebuilt or blended later. PartnerCharAI swaps between
 * a follow-the-player state machine and a combat state machine, depending on whether it has a
 * living Target.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------「Utilities」--------------//

public class Pathfind
{

    /// <summary>
    /// In the searches below, Open marks a grid not yet reached in the current search and Close one
    /// that has already been pushed onto the heap, whether or not it has been popped since.
    /// </summary>
    public enum State
    {
        Open,
        Close
    }

    /// <summary>
    /// Per-node search data: gValue is the accumulated cost from the start, hValue the estimate to
    /// the end and m_pParent the back-link used to rebuild the route.
    /// </summary>
    public interface iPathfind : System.IComparable
    {
        Pathfind.State state { get; set; }

        Grid m_pParent { get; set; }
        float gValue { get; set; }
        float hValue { get; set; }
        float fValue { get; }
    }
    
    /// <summary>
    /// One heap shared by every call; both searches clear it before use, so path requests must not
    /// overlap or re-enter each other.
    /// </summary>
    static BinaryHeap<Grid> binaryHeap = new BinaryHeap<Grid>();

    /// <summary>
    /// Character entry point: when the start grid exists and is not empty, only the character's own
    /// grid PathFindPos is emitted; when the straight line is free, the target alone becomes the
    /// path; otherwise a full search runs without building the short path.
    /// </summary>
    public static void AStarPathFind(CharController cCtrl, Vector3 vTargetPos, GridSystem gridSystem,
        BetterList<Vector3> longPath, BetterList<Vector3> shortPathOutput)
    {
        Vector3 stPos = cCtrl.transform.position;

        Grid grid = gridSystem.GetGrid(stPos);
        if (grid != null && !grid.IsEmpty)
        {
            // longPath is left untouched here, and shortPathOutput is appended to, not cleared, in
            // every branch.
            shortPathOutput.Add(cCtrl.grid.PathFindPos);
            return;
        }

        if (!gridSystem.HaveObstacle(stPos, vTargetPos))
        {
            longPath.Clear();
            longPath.Add(vTargetPos);
            shortPathOutput.Add(vTargetPos);
            return;
        }

        // getShortPath is false, so only longPath is filled, plus the start grid's PathFindPos
        // when that grid has a blocked edge.
        AStarPathFind(stPos, vTargetPos, gridSystem, longPath, shortPathOutput, true, false);
    }

    /// <summary>
    /// longPath comes back ordered from target (index 0) to start (last index); shortPathOutput is
    /// appended to and never cleared here.
    /// </summary>
    public static void AStarPathFind(Vector3 vStartPos, Vector3 vTargetPos, GridSystem gridSystem, 
        BetterList<Vector3> longPath, BetterList<Vector3> shortPathOutput, bool setEndPath=true, bool getShortPath=true)
    {
        if (gridSystem == null)
            return;

        Grid startGrid = gridSystem.GetGrid(vStartPos);
        if (startGrid == null)
        {
            Debug.LogError("Pathfind StartGrid node is null!");
            shortPathOutput.Add(vTargetPos);
            return;
        }
        
        bool targetIsLegal = true;

        // The end grid is only looked up inside the start grid's zone, so a target in another zone
        // counts as illegal.
        Grid endGrid = gridSystem.GetGrid(vTargetPos, startGrid.zone);

        if (endGrid == null)
        {
            targetIsLegal = false;
            // An illegal target is replaced by the nearest grid in the start zone, and the route
            // then ends on that grid's own position rather than on vTargetPos.
            endGrid = gridSystem._GetClosestGridInZone(vTargetPos, startGrid.zone); 
            endGrid.FindPathFindPos(startGrid.PathFindPos);
        }
        else if (setEndPath && !endGrid.AllEdgeClear)
        {
            // With setEndPath, a target on a grid with a blocked edge is moved to the position
            // that grid gives for an approach from vStartPos.
            vTargetPos = endGrid.FindPathFindPos(vStartPos);
        }

        if (startGrid == endGrid)
        {
            if (!targetIsLegal)
                return;
            shortPathOutput.Add(vTargetPos);
            return;
        }

        Grid resultGrid = null;
        // The cheaper search that avoids every blocked or foreign-zone grid is tried only when the
        // start is in the current zone, fully clear and the target is legal; if any test fails, or
        // that search never reaches the end, the unrestricted search runs instead.
        if (!startGrid.IsCurrentZone || !startGrid.AllEdgeClear || !targetIsLegal || 
            !_AStarPathfind_NoAnyBlock(binaryHeap, gridSystem, startGrid, endGrid, out resultGrid))
        {
            resultGrid = _AStarPathfind(binaryHeap, gridSystem, startGrid, endGrid);
        }

        _AddToLongPath(longPath, resultGrid, targetIsLegal, vTargetPos);

        // A start grid with a blocked edge first sends the walker to that grid's PathFindPos
        // before any route point.
        if (!startGrid.AllEdgeClear)
        {
            shortPathOutput.Add(startGrid.PathFindPos);
        }

        if (getShortPath && longPath.size > 0)
        {
            // Start at the last entry, the point nearest the walker, and hop toward index 0; each
            // call lowers stIdx by at least one, so the loop ends.
            int stIdx = longPath.size - 1;

            if (stIdx == 0)
            {
                shortPathOutput.Add(longPath[stIdx]);
            }

            while (stIdx != 0)
            {
                GetNextShortPath(gridSystem, longPath, shortPathOutput, ref stIdx);
            }
        }
    } 

    /// <summary>
    /// A* over FindNearGrids; costs are squared centre distances, e.g. centres (0,0,0) and (3,0,4)
    /// give 25, not 5. If the heap empties before the end is popped, the last popped grid is
    /// returned, so the route leads there instead.
    /// </summary>
    static Grid _AStarPathfind(BinaryHeap<Grid> binaryHeap, GridSystem gridSystem, Grid StartGrid, Grid EndGrid)
    {
        Grid result = null;

        // Every grid touched is recorded in resetPathfindState so the next search can put its
        // state back to Open.
        gridSystem.ResetPathFindState();
        binaryHeap.clear();

        StartGrid.m_pParent = null;
        StartGrid.gValue = 0.0f;
        StartGrid.hValue = (EndGrid.Bound.center - StartGrid.Bound.center).sqrMagnitude;
        // The start is marked Close as it is pushed, so a neighbour pointing back at it takes the
        // re-parenting branch instead of being pushed twice.
        StartGrid.state = State.Close;

        binaryHeap.addNode(StartGrid);
        gridSystem.resetPathfindState.Add(StartGrid);

        while (binaryHeap.count > 0)
        {
            result = binaryHeap.popRoot();

            if (result == EndGrid)
                return result;

            Grid[] neighbour = gridSystem.FindNearGrids(result);
            for (int i = 0, max = neighbour.Length; i < max; i++)
            {
                if (neighbour[i] == null)
                    continue;

                Vector3 position = neighbour[i].Bound.center;
                switch (neighbour[i].state)
                {
                    case State.Open:
                        {
                            neighbour[i].m_pParent = result;
                            neighbour[i].gValue = result.gValue + (result.Bound.center - position).sqrMagnitude;
                            neighbour[i].hValue = (EndGrid.Bound.center - position).sqrMagnitude;
                            neighbour[i].state = State.Close;

                            binaryHeap.addNode(neighbour[i]);
                            gridSystem.resetPathfindState.Add(neighbour[i]);
                        }
                        break;
                    // A grid already pushed is not pushed again; only its parent and gValue move
                    // when this route is cheaper, and its hValue is kept.
                    case State.Close:
                        {
                            float gValue = result.gValue + (result.Bound.center - position).sqrMagnitude;
                            if (gValue < neighbour[i].gValue)
                            {
                                neighbour[i].m_pParent = result;
                                neighbour[i].gValue = gValue;
                            }
                        }
                        break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same A* as _AStarPathfind but restricted to the grid's own Neighbours that are in the
    /// current zone, have no blocked edge, have a non-zero zone and share the start's zone; returns
    /// true only when the end grid is popped.
    /// </summary>
    static bool _AStarPathfind_NoAnyBlock(BinaryHeap<Grid> binaryHeap, GridSystem gridSystem, Grid StartGrid, Grid EndGrid, out Grid result)
    {
        result = null;

        gridSystem.ResetPathFindState();
        binaryHeap.clear();

        StartGrid.m_pParent = null;
        StartGrid.gValue = 0.0f;
        StartGrid.hValue = (EndGrid.Bound.center - StartGrid.Bound.center).sqrMagnitude;
        StartGrid.state = State.Close;

        binaryHeap.addNode(StartGrid);
        gridSystem.resetPathfindState.Add(StartGrid);

        while (binaryHeap.count > 0)
        {
            result = binaryHeap.popRoot();

            if (result == EndGrid)
                return true;

            Grid[] resultNeighbours = result.Neighbours;
            for (int i = 0, max = resultNeighbours.Length; i < max; i++)
            {
                // An index of -1 marks an empty neighbour slot.
                if (result.NeighboursIndex[i] == -1)
                    continue;

                if (!resultNeighbours[i].IsCurrentZone || resultNeighbours[i].anyEdgeBlocked != Grid.EdgeBlock.EdgeNull 
                    || resultNeighbours[i].zone == 0 || resultNeighbours[i].zone != StartGrid.zone)
                    continue;

                Vector3 position = resultNeighbours[i].Bound.center;
                switch (resultNeighbours[i].state)
                {
                    case State.Open:
                        {
                            resultNeighbours[i].m_pParent = result;
                            resultNeighbours[i].gValue = result.gValue + (result.Bound.center - position).sqrMagnitude;
                            resultNeighbours[i].hValue = (EndGrid.Bound.center - position).sqrMagnitude;
                            resultNeighbours[i].state = State.Close;

                            binaryHeap.addNode(resultNeighbours[i]);
                            gridSystem.resetPathfindState.Add(resultNeighbours[i]);
                        }
                        break;
                    case State.Close:
                        {
                            float gValue = result.gValue + (result.Bound.center - position).sqrMagnitude;
                            if (gValue < resultNeighbours[i].gValue)
                            {
                                resultNeighbours[i].m_pParent = result;
                                resultNeighbours[i].gValue = gValue;
                            }
                        }
                        break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds longPath by walking m_pParent links back from the route's last grid, so entries run
    /// target first and start grid last; e.g. route S→B→E with a legal target gives [target, B
    /// point, S point].
    /// </summary>
    static void _AddToLongPath(BetterList<Vector3> longPath, Grid pRouteNode, bool targetIsLegal, Vector3 vTargetPos)
    {
        longPath.Clear();

        // OutPosition acts as a "no previous point yet" marker.
        Vector3 lastPos = TELRIRELMainController.OutPosition;

        // With a legal target the end grid itself is replaced by the exact target point, so
        // walking continues from its parent.
        if (pRouteNode != null && targetIsLegal)
        {
            longPath.Add(vTargetPos);
            pRouteNode = pRouteNode.m_pParent;

            lastPos = vTargetPos;
        }

        while (pRouteNode != null)
        {
            Vector3 curPos = pRouteNode.PathFindPos;

            // Once a previous point exists, each grid picks its position relative to that point
            // rather than its default PathFindPos.
            if (lastPos != TELRIRELMainController.OutPosition)
                curPos = pRouteNode.FindPathFindPos(lastPos);

            longPath.Add(curPos);
            lastPos = curPos;

            pRouteNode = pRouteNode.m_pParent;
        }
    }

    //获取实际使用的short
    public static bool GetNextShortPath(GridSystem gridSystem, 
        BetterList<Vector3> longPath, BetterList<Vector3> shortPathOutput, ref int stIdx, 
        bool needFindNext=false)
    {
        if (longPath.size > 0)
        {
            for (int i = 0; i < stIdx; i++)
            {
                if (!gridSystem.HaveObstacle(longPath.buffer[stIdx], longPath.buffer[i]))
                {
                    stIdx = i;
                    shortPathOutput.Add(longPath.buffer[stIdx]);
                    return true;
                }
            }

            // No shortcut found, so fall back to the next point along the long path.
            stIdx--;

            if (needFindNext && shortPathOutput.size != 0)
            {
                return true;
            }

            // stIdx below zero means the whole list is used up; the result reports whether nothing
            // at all was output.
            if (stIdx < 0)
                return shortPathOutput.size == 0;

            shortPathOutput.Add(longPath.buffer[stIdx]);

            if (needFindNext)
                return GetNextShortPath(gridSystem, longPath, shortPathOutput, ref stIdx, true);
        }
        return false;
    }

    //获取实际使用的short
    public static bool GetNextShortPath(GridSystem gridSystem,
        BetterList<Vector3> longPath, BetterList<Vector3> shortPathOutput, ref int stIdx,
        Vector3 currPos)
    {
        if (longPath.size > 0)
        {
            for (int i = 0; i < stIdx; i++)
            {
                if (!gridSystem.HaveObstacle(currPos, longPath.buffer[i]))
                {
                    stIdx = i;
                    shortPathOutput.Add(longPath.buffer[stIdx]);
                    return true;
                }
            }

            stIdx--;
            if (shortPathOutput.size != 0)
            {
                return true;
            }

            if (stIdx < 0)
                return shortPathOutput.size == 0;

            shortPathOutput.Add(longPath.buffer[stIdx]);
            return GetNextShortPath(gridSystem, longPath, shortPathOutput, ref stIdx, currPos);
        }
        return false;
    }

    /// <summary>
    /// Linear scan using Unity's Vector3 ==, which treats nearly equal vectors as equal.
    /// </summary>
    static bool Contains(BetterList<Vector3> list, Vector3 target)
    {
        for (int i = 0; i < list.size; i++)
        {
            if (list.buffer[i] == target)
                return true;
        }
        return false;
    }

}

/// <summary>
/// Stores one ragdoll bone's parent, T-pose, physics settings and joint limits so its Rigidbody and
/// CharacterJoint can be rebuilt, and its pose blended, after those components change.
/// </summary>
public class RagdollComponent
{
    Transform   m_ParentTrans;
    Vector3     m_vTPos;
    Vector3     m_vTRot;

    Vector3     m_vTempPos;
    Vector3     m_vTempRot;

    Vector3     m_vRagdollPos;
    Quaternion  m_vRagdollRot;

    float   m_fMass, m_fDrag, m_fAngularDrag;
    bool    m_bCharJoint;

    /// <summary>
    /// Joint partner; ResetCharJoint reads its Rigidbody, so it must still exist when the joint is
    /// rebuilt.
    /// </summary>
    GameObject m_ConectBody;
    string  m_sConectBody;
    Vector3 m_vAnchor;
    Vector3 m_vAxis;
    Vector3 m_vSwingAxis;
    float   m_fLowTwist;
    float   m_fHighTwist;
    float   m_fSwing1, m_fSwing2;

    public CharacterJoint   charjoint;
    public CapsuleCollider  collider;
    public Rigidbody        rigidbody;


    /// <summary>
    /// A bone without a character joint is treated as the ragdoll root.
    /// </summary>
    public bool IsRoot()
    {
        return !m_bCharJoint;
    }

    /// <summary>
    /// Builds default settings for a bone instead of reading them: the root gets a large capsule
    /// along Z (direction 2), limbs a thin one along X (direction 0), and every bone gets mass
    /// 3.125. The collider is left disabled; a non-root bone needs a non-null connectObj.
    /// </summary>
    public void AddValue(GameObject obj, GameObject connectObj, bool bRoot)
    {
        if (obj == null) return;

        m_ParentTrans = obj.transform.parent;
        m_vTPos = obj.transform.localPosition;
        m_vTRot = obj.transform.localEulerAngles;

        collider = obj.GetComponent<CapsuleCollider>();
        if (collider == null)
            collider = obj.AddComponent<CapsuleCollider>();
        collider.enabled = false;

        if (bRoot)
        {
            collider.height = 1.5f;
            collider.radius = 0.4f;
            collider.center = new Vector3(-0.01f, 0, 0.47f);
            collider.direction = 2;
            
        }
        else
        {
            collider.height = 1f;
            collider.radius = 0.08f;
            collider.center = new Vector3(-0.46f, 0, 0);
            collider.direction = 0;
        }

        m_fMass = 3.125f;
        m_fDrag = 0f;
        m_fAngularDrag = 0.05f;

        m_bCharJoint = !bRoot;
        if (m_bCharJoint)
        {
            m_ConectBody = connectObj;

            m_sConectBody = connectObj.name;
            m_vAnchor = new Vector3(0, 0, 0);
            m_vAxis = new Vector3(0, 1, 0);
            m_vSwingAxis = new Vector3(0, 0, 1);
            m_fLowTwist = -20f;
            m_fHighTwist = 70f;
            m_fSwing1 = 30f;
            m_fSwing2 = 0f;
        }
    }

    /// <summary>
    /// Captures settings from components already on obj; a Rigidbody must be present, and a present
    /// CharacterJoint must have a connectedBody.
    /// </summary>
    public void SetValue(GameObject obj)
    {
        if (rigidbody == null)
            rigidbody = obj.GetComponent<Rigidbody>();
        if (charjoint == null)
            charjoint = obj.GetComponent<CharacterJoint>();

        m_ParentTrans = obj.transform.parent;

        m_vTPos = obj.transform.localPosition;
        m_vTRot = obj.transform.localEulerAngles;

        m_fMass = rigidbody.mass;
        m_fDrag = rigidbody.drag;
        m_fAngularDrag = rigidbody.angularDrag;

        if (charjoint == null)
        {
            m_bCharJoint = false;
        }
        else
        {
            m_bCharJoint = true;
            m_ConectBody = charjoint.connectedBody.gameObject;

            m_sConectBody = charjoint.connectedBody.name;
            m_vAnchor = charjoint.anchor;
            m_vAxis = charjoint.axis;
            m_vSwingAxis = charjoint.swingAxis;

            m_fLowTwist = charjoint.lowTwistLimit.limit;
            m_fHighTwist = charjoint.highTwistLimit.limit;

            m_fSwing1 = charjoint.swing1Limit.limit;
            m_fSwing2 = charjoint.swing2Limit.limit;
        }
    }

    /// <summary>
    /// Stores the world pose that BlendPos and BlendRot move toward.
    /// </summary>
    public void SetRadollTransform(GameObject obj)
    {
        m_vRagdollPos = obj.transform.position;
        m_vRagdollRot = obj.transform.rotation;
    }

    /// <summary>
    /// weight 0 leaves the bone where it is and 1 snaps it to the stored ragdoll position; 0.5
    /// lands halfway.
    /// </summary>
    public void BlendPos(GameObject obj, float weight)
    {
        obj.transform.position = Vector3.Lerp(obj.transform.position, m_vRagdollPos, weight);
    }

    public void BlendRot(GameObject obj, float weight)
    {
        obj.transform.rotation = Quaternion.Slerp(obj.transform.rotation, m_vRagdollRot, weight);
    }
    
    public void ResetHierarchy(GameObject obj)
    {
        // Unity's bool test on an Object is false once it is destroyed, so a removed parent is
        // skipped.
        if (m_ParentTrans)
        {
            obj.transform.parent = m_ParentTrans;
        }
    }

    /// <summary>
    /// Saves the current local pose so ResetTransform can restore it; call this first, otherwise
    /// ResetTransform applies zeroed values.
    /// </summary>
    public void ResetTPose(GameObject obj)
    {
        m_vTempPos = obj.transform.localPosition;
        m_vTempRot = obj.transform.localEulerAngles;

        obj.transform.localPosition = m_vTPos;
        obj.transform.localEulerAngles = m_vTRot;
    }

    public void ResetTransform(GameObject obj)
    {
        obj.transform.localPosition = m_vTempPos;
        obj.transform.localEulerAngles = m_vTempRot;
    }

    /// <summary>
    /// Adds a Rigidbody if none is cached and leaves it non-kinematic, so it is driven by physics
    /// at once.
    /// </summary>
    public void ResetRigidBody(GameObject obj)
    {
        if (rigidbody == null)
            rigidbody = obj.AddComponent<Rigidbody>();

        rigidbody.mass = m_fMass;
        rigidbody.drag = m_fDrag;
        rigidbody.angularDrag = m_fAngularDrag;
        rigidbody.isKinematic = false;
    }

    /// <summary>
    /// Root bones have no joint to rebuild.
    /// </summary>
    public void ResetCharJoint(GameObject obj)
    {
        if (!m_bCharJoint) return;

        if (charjoint == null)
            charjoint = obj.AddComponent<CharacterJoint>();

        charjoint.connectedBody = m_ConectBody.GetComponent<Rigidbody>();
        charjoint.anchor = m_vAnchor;
        charjoint.axis = m_vAxis;
        charjoint.swingAxis = m_vSwingAxis;

        // SoftJointLimit is a struct, so each property assignment stores a copy and changing limit
        // afterwards does not affect limits already set.
        SoftJointLimit limit = new SoftJointLimit();
        limit.bounciness = 0;
        limit.damper = 0;
        limit.spring = 0;

        limit.limit = m_fLowTwist;
        charjoint.lowTwistLimit = limit;
        limit.limit = m_fHighTwist;
        charjoint.highTwistLimit = limit;
        limit.limit = m_fSwing1;
        charjoint.swing1Limit = limit;
        limit.limit = m_fSwing2;
        charjoint.swing2Limit = limit;
    }


}


//---------------「CharAI」--------------//


public class RandomString
{
    /// <summary>
    /// Stays null when the constructor receives null, which makes Get return an empty string.
    /// </summary>
    private List<string> strings;
    public RandomString(List<string> strings)
    {
        if (strings == null)
            return; 
        this.strings = strings;
        // Removes entries from the caller's own list, not from a copy.
        RemoveEmpty(); 
    }

    void RemoveEmpty()
    {
        // Iterates backwards so RemoveAt does not shift entries that are still to be checked.
        for (int i = strings.Count - 1; i >= 0; i--)
        {
            if (string.IsNullOrEmpty(strings[i]))
            {
                strings.RemoveAt(i);
            } 
        }
    }
    // 随机取一个字符串  
    public string Get()
    {
        if (strings == null || strings.Count == 0)
            return string.Empty;
        // The int overload's upper bound is exclusive, so indices run from 0 to Count - 1.
        return strings[Random.Range(0, strings.Count)];
    }
}

//---------------「BlazeParticle」--------------//

/// <summary>
/// 暂停时设置粒子Simulate  
/// </summary>
public class ParticaleOnPause : MonoBehaviour {

    public ParticleSystem particle;

    /// <summary>
    /// With no ParticleSystem assigned or on the object, the component removes itself.
    /// </summary>
    private void Awake()
    {
        if (particle == null)
        {
            particle = GetComponent<ParticleSystem>();
        }

        if (particle == null)
        {
            Destroy(this);
        }
    }

    private void Update()
    {
        // Advances by unscaled time whenever UIPause is false, so playback keeps going even if
        // Time.timeScale is zero.
        if (!PauseController.Instance.UIPause)
        {
            particle.Simulate(Time.unscaledDeltaTime, false, false);
        }
    }

    private void OnEnable()
    {
        // Restarts the system at time zero each time the component is enabled.
        particle.Simulate(0f, false, true);
    }
}

//---------------「tempAI」-------------//

public class PartnerCharAI : CharAI
{

    /// <summary>
    /// Sum of both collider radii; follow starts beyond radius + 2 and stops inside radius + 1.5,
    /// e.g. radii 0.5 and 0.5 give 3 and 2.5, so small movements do not flip the state.
    /// </summary>
    float _radius{ get { return TELRIRELMainController.Instance.MainPC.ColliderRadius + m_CharControl.ColliderRadius; } }
    float _followSatrt { get { return _radius + 2f; } }
    float _followEnd{ get { return _radius + 1.5f; } }

    /// <summary>
    /// Index 0 follows the player while there is no target; index 1 handles combat.
    /// </summary>
    StateMachine[] stateMachine = new StateMachine[2];
    StateMachine correctMachine;

    /// <summary>
    /// Time spent in the stop state, compared with stopTime.
    /// </summary>
    float _stopTime;
    float stopTime = 1f;

    /// <summary>
    /// Needs Init to have run, since both machines are created there.
    /// </summary>
    public override void Reset()
    {
        stateMachine[0].Reset();
        stateMachine[1].Reset();
    }

    public override void Init()
    {
        base.Init();
        
        AttackRange = m_CharControl.CharAttr.AtkRange;
            
        stateMachine[0] = new StateMachine();
        States.StateSeekStatic state1 = new States.StateSeekStatic(FollowCondition, this, GetParterPositionFollow, vRoute, tempLong);
        States.StateSeekStatic state2 = new States.StateSeekStatic(FleeCondition, this, GetParterPositionFlee, vRoute, tempLong);
        States.StateWait state3 = new States.StateWait(StopCondition, this);
        // Each entry into stop picks a wait of 0.5 to 1.5 seconds.
        state3.enter = () => { stopTime = 0.5f + UnityEngine.Random.value; };
        States.StateWait state4 = new States.StateWait(WaitCondition, this);

        stateMachine[0].Add("follow", state1);
        stateMachine[0].Add("flee", state2);
        stateMachine[0].Add("stop", state3);
        stateMachine[0].Add("wait", state4);
        stateMachine[0].InitState("wait");


        stateMachine[1] = new StateMachine();

        // Every combat state shares WaitConditionB, so the choice between track, focus and attack
        // is remade on each update.
        States.StateSeekDynamic state1B = new States.StateSeekDynamic(WaitConditionB, this, GetTargetPosition, vRoute, tempLong);
        States.StateFocus state2B = new States.StateFocus(WaitConditionB, this, GetFocusPosition);
        States.StateAttack state3B = new States.StateAttack(WaitConditionB, this);
        // state4 is reused to hold a fresh wait state for the combat machine.
        state4 = new States.StateWait(WaitConditionB, this);

        stateMachine[1].Add("track", state1B);
        stateMachine[1].Add("focus", state2B);
        stateMachine[1].Add("attack", state3B);
        stateMachine[1].Add("wait", state4);
        stateMachine[1].InitState("wait");

        correctMachine = stateMachine[0];
    }

    

    void Update()
    {
        // Drops a dead target before deciding which machine runs; the machine being left is reset
        // as it is swapped out.
        GetTarget();

        if (Target == null)
        {
            if (correctMachine != stateMachine[0])
            {
                correctMachine.Reset();
                correctMachine = stateMachine[0];
            }
        }
        else
        {
            if (correctMachine != stateMachine[1])
            {
                correctMachine.Reset();
                correctMachine = stateMachine[1];
            }
        }
        correctMachine.Update();
    }

    Vector3 GetMainPCPosition()
    {
        return TELRIRELMainController.Instance.MainPC.Position;
    }

    /// <summary>
    /// Tries points around the player at _radius + distance, starting from behind it and rotating
    /// 10 degrees per step, and takes the first one whose grid shares the partner's zone; if none
    /// fits, the partner's own position is returned.
    /// </summary>
    Vector3 _GetParterPosition(int from, int to, float distance)
    {
        Grid grid;
        CharController MainPC = TELRIRELMainController.Instance.MainPC;
        Vector3 _dir = -MainPC.Face;

        Vector3 _pos;
        int sign = to - from > 0 ? 1 : -1;
        for (int i = from; i != to; i += sign)
        {
            _pos = MainPC.Position + Quaternion.AngleAxis(10 * i, Vector3.up)
                * _dir * (_radius + distance);

            grid = TELRIRELMainController.Instance.GridSystem.GetGrid(_pos);
            if (grid == null)
                continue;
            if (m_CharControl.grid.zone == grid.zone)
            {
                return _pos;
            }
        }

        return m_CharControl.Position;
    }

    Vector3 GetParterPosition(float distance)
    {
        // Steps -3 to -14, so the angles run from -30 to -140 degrees off the player's back.
        return _GetParterPosition(-3, -15, distance);
    }

    Vector3 GetParterPositionFollow(ref Grid outGrid)
    {
        // outGrid is left untouched; follow stands at contact distance, and flee stands 2.5 units
        // further out.
        return GetParterPosition(0);
    }

    Vector3 GetParterPositionFlee(ref Grid outGrid)
    {
        return GetParterPosition(2.5f);
    }

    void FollowCondition()
    {
        Vector3 distance = TELRIRELMainController.Instance.MainPC.Position - m_CharControl.Position;
        float d = distance.sqrMagnitude;
        // Squared distances are compared to avoid a square root.
        if (d < _followEnd * _followEnd)
        {
            stateMachine[0].ChangeState("stop");
        }
    }

    void FleeCondition()
    {
        // Keep fleeing while still overlapping another PC.
        if (HavePC(1))
            return;

        stateMachine[0].ChangeState("stop");
    }

    void StopCondition()
    {
        _stopTime += Time.deltaTime;

        if (_stopTime < stopTime)//判断互相挡住对方
            return;

        stateMachine[0].ChangeState("wait");
        _stopTime = 0;
    }

    /// <summary>
    /// Far from the player → follow; overlapping another PC → flee; otherwise stay in wait.
    /// </summary>
    void WaitCondition()
    {
        Vector3 distance = TELRIRELMainController.Instance.MainPC.Position - m_CharControl.Position;
        float d = distance.sqrMagnitude;
        if (d > _followSatrt * _followSatrt)
        {
            stateMachine[0].ChangeState("follow");
        }
        else if (HavePC(0))
        {
            stateMachine[0].ChangeState("flee");
        }
    }

    void WaitConditionB()
    {
        Vector3 distance = Target.TargetPosition(m_CharControl) - m_CharControl.Position;
        float d = distance.sqrMagnitude;
        // Out of attack range → track; in range and facing within 10 degrees of the target →
        // attack; otherwise turn toward it.
        if (d > AttackRange * AttackRange)
        {
            stateMachine[1].ChangeState("track");
        }
        else if (Vector3.Angle(m_CharControl.Face, Target.TargetPosition(m_CharControl) - m_CharControl.Position)  < 10f)
        {
            stateMachine[1].ChangeState("attack");
        }
        else
        {
            stateMachine[1].ChangeState("focus");
        }
    }

    /// <summary>
    /// True when the partner's collider overlaps any other PC team member's, measured by summed
    /// radii.
    /// </summary>
    bool HavePC(float distance)
    {
        List<IController> pcList = TELRIRELMainController.Instance.iCtrlManager.PCTeam;
        for (int i = 0; i < pcList.Count; i++)
        {
            if (pcList[i] as CharController == m_CharControl)
                continue;

            Vector3 d = pcList[i].Position - m_CharControl.Position;
            float radius = m_CharControl.ColliderRadius + pcList[i].ColliderRadius;

            if (d.sqrMagnitude < radius * radius)
            {
                return true;
            }
        }

        return false;
    }

    void GetTarget()
    { 
        if (Target != null && Target.IsDead)
        {
            Target = null;
        }
    }


    /// <summary>
    /// Chooses the nearest living target by squared distance; an empty list, or one with only dead
    /// entries, leaves Target null.
    /// </summary>
    public void RamdonTarget(List<IController> pTargets)
    { 
        int result = -1;
        float val = float.MaxValue;
        for (int i = 0; i < pTargets.Count; i++)
        {
            if (pTargets[i].IsDead)
                continue;

            Vector3 d = pTargets[i].TargetPosition(m_CharControl) - m_CharControl.Position;
            if (d.sqrMagnitude < val)
            {
                val = d.sqrMagnitude;
                result = i;
            }
        }

        Target = result == -1 ? null : pTargets[result];
    }

    public override void BlockHandle(iAI.BlockHandleType type)
    {
        // Only StateSeekStatic states (follow and flee) respond to being blocked.
        StateMachine.State state = correctMachine.GetCurrentState();
        if (state is States.StateSeekStatic)
        {
            (state as States.StateSeekStatic).BlockHandle();
        }
    }
}
