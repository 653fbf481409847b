/*
 * Moves a lobby character between a "wait" state and a "track" state held in a StateMachine, using
 * WaitCondition and TrackCondition as the checks for each state. Update runs the machine each
 * frame unless paused. Waiting switches to tracking once the character is out of range of its
 * Target or TargetPoint. Tracking switches back once it is in range, or when the seek state cannot
 * find a target and no point is set. The seek state shares the route buffers and GetTargetPosition
 * with this class. Initialize must run before Update or any call that touches the machine.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyCharacterAI : iAI {

    protected StateMachine stateMachine;
    protected States.LobbySeekDynamicObjectState lobbySeekDynamicObjectState;
    protected States.StateWait wait;

    protected bool pause;

    protected LobbyMain lobbyMain;

    protected LobbyCharacter m_character;
    /// <summary>
    /// Ranges are kept squared so they can be compared with sqrMagnitude; for example, 1.7 becomes
    /// 2.89.
    /// </summary>
    protected float sqrSearchRange;
    protected float searchRange;
    protected float sqrSearchPntRange;

    protected GridSystem gridSystem;

    /// <summary>
    /// The seek state is given this list, and BlockHandle may overwrite its first entry.
    /// </summary>
    protected BetterList<Vector3> vRoute = new BetterList<Vector3>(16);
    protected BetterList<Vector3> tempLong = new BetterList<Vector3>(64);
    protected float moveSpeedMul = 1f;

    public override IController Owner
    {
        get { return m_character; }
    }

    public LobbyCharacter Character
    {
        get { return m_character; }
    }

    public override float MoveSpeed
    {
        get { return m_character != null ? m_character.MoveSpeed * this.moveSpeedMul : 0f; }
    }

    public override IController PrioritySceneObject { get; set; }
    public override IController Target { get; set; }
    public Vector3 TargetPoint = Vector3.zero;

    public virtual void Initialize(LobbyCharacter character, GridSystem GridSystem, LobbyMain LobbyMain) {

        this.lobbyMain = LobbyMain;
        this.m_character = character;
        gridSystem = GridSystem;

        searchRange = 1.7f;
        sqrSearchRange = searchRange * searchRange;
        // A fixed point counts as reached within 0.1 units (0.01 squared), which is much tighter
        // than the range used for a target.
        sqrSearchPntRange = 0.1f * 0.1f;

        stateMachine = new StateMachine();
        lobbySeekDynamicObjectState = new States.LobbySeekDynamicObjectState(TrackCondition, this, GetTargetPosition, vRoute, tempLong, GridSystem);
        wait = new States.StateWait(WaitCondition, this);

        stateMachine.Add("track", lobbySeekDynamicObjectState);
        stateMachine.Add("wait", wait);
        stateMachine.InitState("wait");
    }

    public void SetSpeed(float speed) {

        // While the character cannot move, the multiplier is left unchanged; once stored, it
        // reaches the animation only after the model is initialized.
        if(m_character == null || m_character.DoNotMove) return;
        this.moveSpeedMul = speed;

        if(!m_character.modelInitialized) return;
        m_character.LobbyCharAnimation.AnimationSpeed = this.moveSpeedMul;
    }

    public void SetLeaveCallback(System.Action callback) {

        // Tracking starts at once, whatever the current distance is.
        stateMachine.ChangeState("track");
        lobbySeekDynamicObjectState.leave = callback;
    }

    public override void Reset() {
        Target = null;
        TargetPoint = Vector3.zero;
        vRoute.Clear();
        tempLong.Clear();

        // Because vRoute is empty at this point, BlockHandle only records nothing and forwards to
        // the seek state.
        blockHandlePositions.Clear();
        BlockHandle();
    }

    public void CancelAction()
    {
        Target = null;
        lobbySeekDynamicObjectState.leave = null;
    }

    public override void Focus(Vector3 direction) {

        if (direction == Vector3.zero) return;

        m_character.LookTarget(direction);
    }

    public override void SetAIDirectionVec(Vector3 dirVec)
    {
        m_character.AI_DirectionVector = dirVec;
    }

    public override void SetPause(bool value)
    {
        pause = value;
    }

    // ハンドルを押しているかどうかを認識するために、移動する座標を統計しておく
    private List<Vector3> blockHandlePositions = new List<Vector3>();

    public override void BlockHandle(BlockHandleType type = BlockHandleType.SceneObject)
    {
        bool sendBlockHandle = true;
        // Each call records the current route head. If a position appears more than 5 further
        // times after some entry (7 in all), the head is replaced by a random cube position within
        // a 5 by 5 area around the character. The history is then cleared and the seek state's
        // BlockHandle is skipped.
        if (vRoute.size > 0) { 
            blockHandlePositions.Add(vRoute[0]);
            // Cubeの位置で同じ場所に居続けていた場合
            for (int idx = 0, max = blockHandlePositions.Count; idx < max; idx++)
            {
                Vector3 v0 = blockHandlePositions[idx];
                int j = 0;
                for (int i = idx + 1; i < max; i++)
                {
                    Vector3 v1 = blockHandlePositions[i];
                    if (v0 == v1)
                    {
                        j++;
                    }
                }
                if (j > 5)
                {
                    // 移動先特定をやり直して再設定
                    sendBlockHandle = false;

                    List<Vector3> tRet = gridSystem.GetCubeIncludePositionsInCurrentZone(new Bounds(Character.Position, new Vector3(5f, 0, 5f)), -1);
                    vRoute[0] = tRet[Random.Range(0, tRet.Count)];

                    blockHandlePositions.Clear();
                    break;
                }
            }
        }
        if( sendBlockHandle && lobbySeekDynamicObjectState != null) lobbySeekDynamicObjectState.BlockHandle();
    }

    protected virtual void WaitCondition() {

        Vector3 dir = Vector3.zero;
        bool isMove = false;
        float range = sqrSearchRange;
        // The repeat history starts fresh every frame spent waiting, so only repeats during
        // tracking count.
        blockHandlePositions.Clear();

        if (Target != null && Target.UnityTransform != null) {

            dir = Target.FindTargetPosition(Character) - Character.Position; dir.y = 0;
            isMove = true;
        }

        // A non-zero TargetPoint overrides Target, because it is checked second, and the tighter
        // range applies to it; Vector3.zero means that no point is set.
        if (TargetPoint != Vector3.zero) {

            dir = TargetPoint - Character.Position; dir.y = 0;
            isMove = true;
            range = sqrSearchPntRange;
        }

        if (isMove) {

            var magnitude = dir.sqrMagnitude;
            if (magnitude > range) {

                stateMachine.ChangeState("track");
            }
        }
    }
    protected virtual void TrackCondition() {

        // 到着して終わった
        if(TargetPoint == Vector3.zero && lobbySeekDynamicObjectState.CannotFindTarget) {

            Target = null;
            stateMachine.ChangeState("wait");
        }

        Vector3 dir = Vector3.zero;
        bool isMove = false;
        float range = sqrSearchRange;
        if (Target != null && Target.UnityTransform != null){

            dir = Target.FindTargetPosition(Character) - Character.Position;
            dir.y = 0;
            isMove = true;
        }

        if(TargetPoint != Vector3.zero){

            dir = TargetPoint - Character.Position;
            dir.y = 0;
            isMove = true;
            range = sqrSearchPntRange;
        }

        if (isMove) {

            var magnitude = dir.sqrMagnitude;
            // Using <= here and > in WaitCondition means a distance exactly at the range settles
            // into waiting.
            if (magnitude <= range) {

                stateMachine.ChangeState("wait");
            }
        }
    }

    void Update() {

        if (pause) return;
        stateMachine.Update();
    }

    /// <summary>
    /// Unlike the conditions, Target wins over TargetPoint here, through TargetPosition rather than
    /// FindTargetPosition. When paused or with nothing set, the current position is returned, so no
    /// movement results.
    /// </summary>
    public Vector3 GetTargetPosition() {

        if (!pause) {

            if (Target != null) {

                return Target.TargetPosition(Owner);
            }
            else {

                if (TargetPoint != Vector3.zero) {

                    return TargetPoint;
                }
            }
        }

        return Character.Position;
    }
}
