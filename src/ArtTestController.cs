/*
 * Drives the character used in the model art test scene from the on-screen joystick. Each frame,
 * UpdateControlMovement turns the stick input into a facing and a movement vector relative to the
 * camera, UpdateMove applies it, and the legacy animation is switched between dead, move and wait.
 * Attacks, dodges, skills, revive and the next-motion event all do nothing, and the score lookup
 * never finds one. _Init must run first, since the joystick is looked up there.
 */
using UnityEngine;

//模型测试的人物，播放时使用
public class ArtTestController : CharController
{
    //Joystick对象
    EasyJoystickAdapter _pJoystick;
    //移动速度（不多处使用）
    float _fMoveSpeed;
    /// <summary>
    /// The art test character makes no attacks (DoAttack does nothing), so its attack combo
    /// never leaves the first blow.
    /// </summary>
    public override int GetAttackLoop
    {
        get { return 0; }
    }

    /// <summary>
    /// The art test scene keeps no ARAM score.
    /// </summary>
    public override bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score)
    {
        score = 0;
        return false;
    }

    /// <summary>
    /// If GameUI has no joystick yet, _pJoystick stays null and UpdateControlMovement then leaves
    /// JoystickDirectionVector as it was.
    /// </summary>
    public override void _Init()
    {
        //基类方法必须调用
        base._Init();
        //初始化Joystick
        _pJoystick = TELRIRELMainController.Instance.GameUI.Joystick;
    }
    //每帧移动
    void Update()
    {
        //方向操控移动部分
        UpdateControlMovement();
        //同步方向
        UpdateMove(false);

        //动画部分
        if (IsDead)
            CharAnimation.PlayDead();
        else
        {
            // The move loop plays only when the character is moving and movement is allowed; a
            // frozen but still moving character shows the wait pose.
            if (IsMoving && EnabledMove)
                CharAnimation.CrossFadeMove();
            else
                CharAnimation.CrossFadeWait();
        }
        // Pins the height to 0.1 every frame, so the character stays on a flat plane whatever the
        // movement did.
        Position = new Vector3(Position.x, 0.1f, Position.z);
    }
    //更新方向控制移动
    void UpdateControlMovement()
    {
        if (_pJoystick != null)
        {
            Vector2 vDirection = _pJoystick.GetMove();
            //如果摇杆移动
            if (vDirection.magnitude > 0.00001f)
            {
                //设置朝向
                if (EnabledFace)
                {
                    //点击2d摇杆，可在3d空间按摄像机朝向移动
                    Vector3 vOriginalWorldPos = TELRIRELMainController.Instance.CameraMain.transform.TransformDirection(new Vector3(vDirection.x, 0, vDirection.y));
                    // Flattens the camera-relative direction, so a tilted camera does not tip the
                    // facing up or down.
                    vOriginalWorldPos.y = 0;
                    float fAngle = Vector3.Angle(Face, vOriginalWorldPos);
                    // The angle from Vector3.Angle is 0 to 180, so the clamp keeps it at most 15,
                    // which is then scaled by frame time and passed as the radian step to
                    // RotateTowards; for example 90° at deltaTime 0.02 gives 15 × 0.02 = 0.3 per
                    // frame.
                    float fStripped = Mathf.Clamp(fAngle, -15, 15) * Time.deltaTime;
                    Face = Vector3.RotateTowards(Face, vOriginalWorldPos, fStripped, 0);
                }
                //设置速度，动作加速优先
                if (MotionMoveSpeed > 0)
                    _fMoveSpeed = MotionMoveSpeed;
                else
                    _fMoveSpeed = MoveSpeed;
            }
            else
                _fMoveSpeed = 0;
            //设置当前人物移动方向等于自身forward方向
            //转向和移动都受时间缩放速度影响
            if (EnabledMove)
                JoystickDirectionVector = transform.forward * _fMoveSpeed * Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            else
                JoystickDirectionVector = Vector3.zero;
        }
    }
    //进行攻击操作
    public override void DoAttack() { }
    //进行翻滚操作
    public override void DoDodge() { }
    //复活
    public override bool DoRevive()
    {
        // Revive always reports failure for this character.
        return false;
    }
    //进行技能操作
    //index为技能栏下标
    public override void DoSkill(int index) { }
    //事件后移事件个动作，针对模型动作，发送下一个动作事件引发
    //跳跃使用，也可重写
    protected override void _OnEventNextMotion(BscFrameData bscData) { }
}
