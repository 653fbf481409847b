/*
 * Runs the quick-time-event overlay: Init builds a UIPanel, finds the UI camera and pools one QTE
 * widget per prefab, then AddQTE picks or creates the widget for a type, applies parameters and
 * starts the SQTEEvent coroutine. That coroutine sets Time.timeScale for the event and polls the
 * widget each frame until EventPlaying turns false. It then plays the success effect or resets the
 * slash object, waits for those effects and restores the earlier time scale. Touch input reaches
 * the class through SetTouchHitPos and the SetSlash* methods, which reparent and move the touch
 * and slash objects while the event runs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// QTE事件角本
/// </summary>
public class HUDQTEEvent : MonoBehaviour
{

    /// <summary>
    /// AddQTE reads this array by fixed index: 0 for SinglePress, 1 for MutiPress and 2 for Slash,
    /// so the order must stay in step with those cases.
    /// </summary>
    public static string[] PrefabNames = new string[]
    { "UILocal/HUD/HUD_QTE_2S",
      "UILocal/HUD/HUD_QTE_combo",
      "UILocal/HUD/HUD_QTE_Slash",
    };

    /// <summary>
    /// Stored by Init and not read elsewhere in this class.
    /// </summary>
    private GameObject QTEParnet;
    /// <summary>
    /// The widget that AddQTE, SetValue and SQTEEvent act on; GetQTEType resets it on each AddQTE
    /// call.
    /// </summary>
    public HUDQTE currentQTE;
    public Camera camera2D;
    /// <summary>
    /// Pool of QTE widgets that Init fills and AddQTE extends; GetQTEType returns the first entry
    /// whose Type matches.
    /// </summary>
    public List<HUDQTE> QTEs = new List<HUDQTE>();
    private UIPanel Panel;

    /// <summary>
    /// 触碰按钮
    /// </summary>
    public GameObject TouchHit;
    public ParticleSystem[] touchParticles;
    /// <summary>
    /// Time.time until which the touch effect stays on screen; SetTouchHitPos pushes it forward and
    /// SQTEEvent moves the effect off screen once it passes.
    /// </summary>
    public float touchHitTimer = 0;
    /// <summary>
    /// Seconds the touch effect stays visible after each touch.
    /// </summary>
    public float touchHitTime = 1f;

    /// <summary>
    /// 斩击
    /// </summary>
    public GameObject SlashObject;
    public UITexture SlashObjectTex;
    public GameObject SlashEndPosObject;
    public GameObject SlashSucceedTween;
    public UITexture[] slashSucceedTweenTextures;
    public TweenAlpha[] slashSucceedTweenAlphas;
    public TweenScale[] slashSucceedTweenScales;

    /// <summary>
    /// Shared by every instance; Init sets both, SQTEEvent updates them when the screen width
    /// changes, and cameraPosToWorldPos uses the centre when no camera is found.
    /// </summary>
    public static Vector3 ScreenSize;
    public static Vector3 ScreenCentre;
    private Vector3 lastTouchPos = HUDGameUI.OutScreenPos;
    /// <summary>
    /// Local position of the slash object under its parent, recorded by SetSlashObject and used
    /// whenever the slash is sent back.
    /// </summary>
    private Vector3 SlashObjectOriginPos = HUDGameUI.OutScreenPos;

    /// <summary>
    /// Time scale applied while an event runs; it keeps the last positive value passed to AddQTE
    /// and starts at 1.
    /// </summary>
    private float timeScale = 1f;

    /// <summary>
    /// 模拟成功
    /// </summary>
    [SerializeField]
    private GameObject SucceedObj;
    [SerializeField]
    private ParticleSystem[] SucceedParticles;
    /// <summary>
    /// SQTEEvent does not restore Time.timeScale or call its end action while either flag is set;
    /// SSucceed and SSlashSucceed2 set and clear them.
    /// </summary>
    private bool isPlayingSucceed = false;
    private bool isPlayingSlash = false;

    [SerializeField]
    private float slashInitRotatSpeed = 30f;
    [SerializeField]
    private float slashVelocity = -5f;
    [SerializeField]
    private float slashAcceleration = -1f;

    // 镜头编辑器播放ApplicationPageScale，导致检测不到屏幕变化，只能单独检测尺寸变化
    private int lastWidth = 0;
    /// <summary>
    /// Last Pos2D passed to UpdatePos; it is kept between events, so a new event at that same
    /// position does not trigger UpdatePos on its first frame.
    /// </summary>
    private Vector3 lastPos = Vector3.zero;

    #region MONO

    private void Awake()
    {
        // The rest of the class reads TELRIRELMainController.Instance and GameUI without null checks,
        // so the object is removed when either is missing.
        if (TELRIRELMainController.Instance == null || TELRIRELMainController.Instance.GameUI == null)
        {
            DebugFight.LogError("QTE Event Error : Cannot find TELRIRELMainController or HUDGameUI!");
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Clears the UI's reference only if it still points to this instance, so a newer QTEEvent
        // already registered there is left alone.
        if (
            TELRIRELMainController.Instance != null &&
            TELRIRELMainController.Instance.GameUI != null &&
            TELRIRELMainController.Instance.GameUI.QTEEvent == this
            )
            TELRIRELMainController.Instance.GameUI.QTEEvent = null;

        MRelease.ClearAllObjectPoint(this);
    }

    #endregion

    /// <summary>
    /// Walks up from the parent of this transform and keeps the first Camera it finds; a camera
    /// already set in the inspector skips the search, and reaching the root leaves camera2D null.
    /// </summary>
    private void FindUICamera()
    {
        Transform tran = transform;
        while (camera2D == null)
        {
            tran = tran.parent;
            if (tran == null) break;

            Camera camera = tran.gameObject.GetComponent<Camera>();
            if (camera != null)
            {
                camera2D = camera;
                break;
            }
        }
    }

    private Vector3 worldPosToCameraPos(Vector3 worldPos)
    {
        // Without a camera every world position maps to the origin.
        if (camera2D == null) return Vector3.zero;
        else return camera2D.WorldToScreenPoint(worldPos);
    }

    private Vector3 cameraPosToWorldPos(Vector3 cameraPos)
    {
        // Without a camera the screen point is only shifted so that the screen centre becomes the
        // origin: on a 1920x1080 screen the centre is (960,540), so a touch at (1000,600) becomes
        // (40,60).
        if (camera2D == null) return cameraPos - ScreenCentre;
        else return camera2D.ScreenToWorldPoint(cameraPos);
    }

    public void Init(GameObject parent, int depth)
    {
        QTEParnet = parent;

        // The panel is added only once, so calling Init again keeps the first depth.
        if (Panel == null)
        {
            Panel = gameObject.AddComponent<UIPanel>();
            Panel.depth = depth;
            Panel.sortingOrder = 5;
        }

        // Screen size is read before any event so that cameraPosToWorldPos has a centre from the
        // start.
        ScreenSize = new Vector3(Screen.width, Screen.height);
        ScreenCentre = ScreenSize * 0.5f;

        FindUICamera();

        // One widget per prefab, created in PrefabNames order, only on the first Init; all are
        // hidden until an event activates one.
        if (QTEs.Count == 0)
        {
            QTEs.Add(NGUITools.AddChild(gameObject, TELRIRELMainController.Instance.loader.GetAsset(PrefabNames[0], false) as GameObject).GetComponent<HUDQTE>());
            QTEs.Add(NGUITools.AddChild(gameObject, TELRIRELMainController.Instance.loader.GetAsset(PrefabNames[1], false) as GameObject).GetComponent<HUDQTE>());
            QTEs.Add(NGUITools.AddChild(gameObject, TELRIRELMainController.Instance.loader.GetAsset(PrefabNames[2], false) as GameObject).GetComponent<HUDQTE>());
        }

        for (int i = 0; i < QTEs.Count; i++)
            QTEs[i].gameObject.SetActive(false);

        // 创建成功表演
        if (SucceedObj == null)
        {
            // The loaded asset is instantiated once and reused by every success.
            SucceedObj = Instantiate(TELRIRELMainController.Instance.loader.GetAsset("SFX/UI_sfx_Success", true)) as GameObject;
        }
        if (SucceedObj != null)
        {
            // ParticaleOnPause components are removed from the instance; SSucceed then drives its
            // particles directly with Simulate.
            ParticaleOnPause[] pops = SucceedObj.GetComponentsInChildren<ParticaleOnPause>(true);
            for (int i = 0; i < pops.Length; i++)
            {
                Destroy(pops[i]);
            }

            // Assigning transform.parent keeps the world transform and so changes the local scale;
            // saving and restoring localScale keeps the prefab's own scale under this object.
            Vector3 scale = SucceedObj.transform.localScale;
            SucceedObj.transform.parent = transform;
            SucceedObj.transform.localPosition = Vector3.zero;
            SucceedObj.transform.localRotation = Quaternion.identity;
            SucceedObj.transform.localScale = scale;
            // Gathered once here and reused by SSucceed on each success.
            SucceedParticles = SucceedObj.GetComponentsInChildren<ParticleSystem>();
            SucceedObj.SetActive(false);
        }
    }

    /// <summary>
    /// Zero or negative delay, duration, neededToSucc and TimeScale, and a zero direction, keep the
    /// widget's current values, so callers can pass 0 to mean unchanged.
    /// </summary>
    public void AddQTE(HUDQTE.QTE_Type type, float posX, float posY, int neededToSucc, float delay, float duration, float dirX, float dirY, float TimeScale)
    {
        GetQTEType(type);

        // A pooled widget of the same type is reused; otherwise a new one is instantiated and
        // added to the pool, so later calls with that type reuse it too.
        if (currentQTE == null || currentQTE.Type != type)
        {
            switch (type)
            {
                case HUDQTE.QTE_Type.SinglePress:
                    currentQTE = NGUITools.AddChild(gameObject, TELRIRELMainController.Instance.loader.GetAsset(PrefabNames[0], false) as GameObject).GetComponent<HUDQTE>();
                    QTEs.Add(currentQTE);
                    break;

                case HUDQTE.QTE_Type.MutiPress:
                    currentQTE = NGUITools.AddChild(gameObject, TELRIRELMainController.Instance.loader.GetAsset(PrefabNames[1], false) as GameObject).GetComponent<HUDQTE>();
                    QTEs.Add(currentQTE);
                    break;

                case HUDQTE.QTE_Type.Slash:
                    currentQTE = NGUITools.AddChild(gameObject, TELRIRELMainController.Instance.loader.GetAsset(PrefabNames[2], false) as GameObject).GetComponent<HUDQTE>();
                    QTEs.Add(currentQTE);
                    break;

                default:
                    DebugFight.LogError("QTE Type Error!");
                    return;
            }
        }

        // The event starts only when the widget accepts its values; its end action hides the
        // widget again.
        if (SetValue(posX, posY, neededToSucc, delay, duration, dirX, dirY))
        {
            if (TimeScale > 0f)
            {
                timeScale = TimeScale;
            }
            QTEEvent(
                () =>
                {
                    currentQTE.gameObject.SetActive(false);
                    return;
                });
        }
    }

    private void GetQTEType(HUDQTE.QTE_Type type)
    {
        currentQTE = null;
        for (int i = 0; i < QTEs.Count; i++)
        {
            if (QTEs[i].Type == type)
            {
                currentQTE = QTEs[i];
                break;
            }
        }
    }

    /// <summary>
    /// Writes the call's parameters onto currentQTE, then returns the widget's own SetValue result;
    /// a missing widget logs an error and returns false.
    /// </summary>
    private bool SetValue(float posX, float posY, int neededToSucc, float delay, float duration, float dirX, float dirY)
    {
        if (currentQTE == null)
        {
            DebugFight.LogError("QTE Set Value Error!");
            return false;
        }

        // For a slash, the slash, end-marker and success-tween objects are moved under the widget
        // so they follow its position, keeping their local scale for the same reason as in Init.
        if (currentQTE.Type == HUDQTE.QTE_Type.Slash)
        {
            // 设置斩击物体父级
            if (SlashObject != null)
            {
                Transform tran = SlashObject.transform;
                Vector3 scale = tran.localScale;
                tran.parent = currentQTE.transform;
                tran.localScale = scale;
                tran.localRotation = Quaternion.identity;
            }
            if (SlashEndPosObject != null)
            {
                Transform tran = SlashEndPosObject.transform;
                Vector3 scale = tran.localScale;
                tran.parent = currentQTE.transform;
                tran.localScale = scale;
                tran.localRotation = Quaternion.identity;
            }
            if (SlashSucceedTween != null)
            {
                Transform tran = SlashSucceedTween.transform;
                Vector3 scale = tran.localScale;
                tran.parent = currentQTE.transform;
                tran.localScale = scale;
                tran.localRotation = Quaternion.identity;
            }
        }

        Vector3 localPos = new Vector3(posX, posY);
        currentQTE.transform.localPosition = localPos;
        // Pos2D is what SQTEEvent compares each frame to decide whether to call UpdatePos.
        currentQTE.Pos2D = localPos;

        if (delay > 0f)
        {
            currentQTE.Delay = delay;
        }
        if (duration > 0f)
        {
            currentQTE.Duration = duration;
        }
        switch (currentQTE.Type)
        {
            case HUDQTE.QTE_Type.SinglePress:
                break;
            case HUDQTE.QTE_Type.MutiPress:
                if (neededToSucc > 0)
                {
                    currentQTE.ScoreNeeded = neededToSucc;
                }
                break;
            case HUDQTE.QTE_Type.Slash:
                if (dirX != 0f || dirY != 0f)
                {
                    currentQTE.SlashDirection.x = dirX;
                    currentQTE.SlashDirection.y = dirY;
                }
                break;
        }

        return currentQTE.SetValue(this);
    }

    /// <summary>
    /// Returns at once; the event runs as a coroutine on this object.
    /// </summary>
    public void QTEEvent(Action endAction)
    {
        StartCoroutine(SQTEEvent(endAction));
    }

    private IEnumerator SQTEEvent(Action endAction)
    {
        if (!currentQTE.gameObject.activeSelf)
            currentQTE.gameObject.SetActive(true);

        // The current scale is saved so it can be restored once the event and its effects have
        // finished.
        float origTimeScale = Time.timeScale;
        Time.timeScale = timeScale;
        currentQTE.DoOnce();

        if (currentQTE.Type == HUDQTE.QTE_Type.Slash)
        {
            // 显示出来了但是没有使用，影响斩击结束的时候表演可能会放在最后
            if (SlashObject != null && !SlashObject.activeSelf)
                SlashObject.SetActive(true);
            if (SlashEndPosObject != null && !SlashEndPosObject.activeSelf)
                SlashEndPosObject.SetActive(true);
        }

        // Polled once per frame until the widget reports that its event is over.
        while (currentQTE.EventPlaying)
        {
            // 屏幕尺寸发生变化，注意：镜头编辑器的应用尺寸变换无法检测
            if (lastWidth != Screen.width)
            {
                lastWidth = Screen.width;
                ScreenSize = new Vector3(Screen.width, Screen.height);
                ScreenCentre = ScreenSize * 0.5f;
            }

            // UpdatePos is called only on frames where Pos2D differs from the last value passed.
            if (currentQTE.Pos2D != lastPos) // Update position
            {
                currentQTE.UpdatePos(this);
                lastPos = currentQTE.Pos2D;
            }

            // QTE按钮挡住摇杆问题
            if (TouchHit != null && touchHitTimer < Time.time)
                TouchHit.transform.localPosition = HUDGameUI.OutScreenPos;
            else if (touchParticles.Length > 0)
                for (int j = 0; j < touchParticles.Length; j++)
                    touchParticles[j].Simulate(Time.unscaledDeltaTime * 1.5f, false, false);

            // The loop below also runs when TouchHit is null; touch particles are then simulated
            // every frame at 1.5 times the unscaled frame time.
            yield return null;
        }

        // On success the general effect always plays and the slash tween plays only if the slash
        // object is still visible; on failure the slash object is returned to its origin and
        // hidden.
        if (currentQTE.Succeed)
        {
            Succeed();
            if (SlashObject != null && SlashObject.activeSelf)
                StartCoroutine(SSlashSucceed2());
        }
        else
        {
            // 斩击失败时候的操作
            // QTEType.Slash
            if (SlashObject != null && SlashObject.activeSelf)
            {
                // fix slash is missing.
                if (SlashSucceedTween != null && SlashSucceedTween.activeSelf)
                    SlashSucceedTween.SetActive(false);
                SlashObject.transform.localPosition = SlashObjectOriginPos;
                SlashObject.SetActive(false);
            }
        }

        // The touch effect and the slash end marker are hidden whatever the result.
        if (TouchHit != null && TouchHit.activeSelf)
            TouchHit.SetActive(false);
        if (SlashEndPosObject != null && SlashEndPosObject.activeSelf)
            SlashEndPosObject.SetActive(false);

        // 斩击时候Time.timeScale=0导致斩击表演无法在结束以后立刻播放，强制表演现实执行
        // 自动成功的时候依然会出现取消斩击导致表演不能显示的情况，
        // 很诡异的是Time.timeScale计算后任然没有回复
        while (isPlayingSucceed || isPlayingSlash)
        {
            yield return null;
        }
        Time.timeScale = origTimeScale;

        // Runs only after the time scale has been restored; AddQTE passes an action that hides the
        // widget.
        if (endAction != null)
        {
            endAction();
        }
    }

    #region 成功表演

    /// <summary>
    /// 成功表演
    /// </summary>
    private void Succeed()
    {
        StartCoroutine(SSucceed());
    }

    /// <summary>
    /// Shows the success effect, restarts its particles and advances them by hand with unscaled
    /// frame time each frame, then hides it after the longest particle system has run its course.
    /// </summary>
    private IEnumerator SSucceed()
    {
        if (SucceedObj == null)
            yield break;

        isPlayingSucceed = true;

        SucceedObj.SetActive(true);

        // With no particle systems this is 0, so the wait below ends at once.
        float liftTime = CalculateLifeTime(SucceedParticles);

        // Simulate with restart set to true and zero time resets each system to its start before
        // the manual stepping below.
        for (int i = 0; i < SucceedParticles.Length; i++)
            SucceedParticles[i].Simulate(0f, false, true);

        // 以前为战斗开打配表演音效
        Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_Excellent", 0f);
        // Time.time advances at the scale set by SQTEEvent, so the wall-clock length of this wait
        // depends on that scale.
        float timer = Time.time + liftTime;
        while (timer > Time.time)
        {
            yield return null;
            for (int i = 0; i < SucceedParticles.Length; i++)
                SucceedParticles[i].Simulate(Time.unscaledDeltaTime, false, false);
        }

        SucceedObj.SetActive(false);

        isPlayingSucceed = false;
    }

    /// <summary>
    /// 计算粒子特效需要播放的时间
    /// </summary>
    /// <returns></returns>
    private float CalculateLifeTime(ParticleSystem[] particles)
    {
        float liftTime = 0f;

        for (int i = 0; i < particles.Length; i++)
        {
            ParticleSystem p = particles[i];
            if (p == null)
            {
                continue;
            }
            // p.startLifetime 调整粒子生命时间对策划有误会,难做
            float particleLifeTime = p.startDelay + p.duration;
            if (liftTime < particleLifeTime)
            {
                liftTime = particleLifeTime;
            }
        }

        return liftTime;
    }

    #endregion

    #region 触碰UI表演 及 斩击物体操作

    /// <summary>
    /// 设置触碰UI按钮表演位置
    /// </summary>
    /// <param name="touchPos"></param>
    public void SetTouchHitPos(Vector3 touchPos)
    {
        if (TouchHit != null)
        {
            touchPos = cameraPosToWorldPos(touchPos);
            lastTouchPos = touchPos;
            if (!TouchHit.activeSelf)
                TouchHit.SetActive(true);
            touchHitTimer = Time.time + touchHitTime;
            TouchHit.transform.position = lastTouchPos;
            Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_agree", 0, false);
            if (touchParticles.Length > 0)
                for (int i = 0; i < touchParticles.Length; i++)
                    touchParticles[i].Simulate(Time.unscaledDeltaTime, false, true);
        }
    }

    /// <summary>
    /// 斩击
    /// </summary>
    /// <param name="slashObj"></param>
    public void SetSlashObject(GameObject slashObj)
    {
        SlashObject = slashObj;

        if (SlashObject == null)
            return;

        Transform tran = SlashObject.transform;
        Vector3 scale = tran.localScale;
        tran.parent = transform;
        tran.localScale = scale;
        tran.localRotation = Quaternion.identity;

        // Recorded after the reparent, so the origin is in this object's local space; SetValue
        // later moves the object under the widget without updating it.
        SlashObjectOriginPos = tran.localPosition;

        // A texture set in the inspector is kept; otherwise the object's own UITexture is used.
        if (SlashObjectTex == null)
            SlashObjectTex = SlashObject.GetComponent<UITexture>();
    }

    /// <summary>
    /// 设置斩击成功表演物体
    /// </summary>
    /// <param name="tweenObj"></param>
    public void SetSlashSucceedTweenObject(GameObject tweenObj)
    {
        SlashSucceedTween = tweenObj;

        if (SlashSucceedTween == null)
            return;

        Transform tran = SlashSucceedTween.transform;
        Vector3 scale = tran.localScale;
        tran.parent = transform;
        tran.localScale = scale;
        tran.localRotation = Quaternion.identity;

        currentQTE.SlashDelay = true;

        // Each tween list is filled from the object's children, including inactive ones, only
        // while it is empty, so inspector-set lists are kept.
        if (slashSucceedTweenAlphas == null || slashSucceedTweenAlphas.Length == 0)
            slashSucceedTweenAlphas = SlashSucceedTween.GetComponentsInChildren<TweenAlpha>(true);

        if (slashSucceedTweenScales == null || slashSucceedTweenScales.Length == 0)
            slashSucceedTweenScales = SlashSucceedTween.GetComponentsInChildren<TweenScale>(true);

        if (slashSucceedTweenTextures == null || slashSucceedTweenTextures.Length == 0)
            slashSucceedTweenTextures = SlashSucceedTween.GetComponentsInChildren<UITexture>(true);
    }

    /// <summary>
    /// 设置斩击攻击方向
    /// </summary>
    /// <param name="slashEndPosObject"></param>
    public Vector3 SetSlashEndObject(GameObject slashEndPosObject)
    {
        SlashEndPosObject = slashEndPosObject;

        if (SlashEndPosObject == null)
            return HUDGameUI.OutScreenPos;

        Transform tran = SlashEndPosObject.transform;
        Vector3 scale = tran.localScale;
        tran.parent = transform;
        tran.localScale = scale;
        tran.localRotation = Quaternion.identity;

        return tran.position;
    }

    /// <summary>
    /// 更新斩击物体位置
    /// </summary>
    /// <param name="Direction"></param>
    public Vector3 SetSlashObjectPos(Vector3 Direction, bool back)
    {
        if (SlashObject != null)
        {
            Vector3 slashPos3D = SlashObject.transform.localPosition;
            Vector3 newPos = slashPos3D + Direction;
            if (back)
            {
                Vector3 offsetDir = -Direction.normalized;
                if (slashPos3D != SlashObjectOriginPos)
                {
                    Vector3 dir = (slashPos3D - SlashObjectOriginPos).normalized;
                    if (dir != offsetDir)
                        SlashObject.transform.localPosition = SlashObjectOriginPos;
                }
            }
            else
            {
                SlashObject.transform.localPosition = newPos;
            }
            return SlashObject.transform.position;
        }
        return HUDGameUI.OutScreenPos;
    }

    /// <summary>
    /// 回到原始位置
    /// </summary>
    public void MoveBackToOrig()
    {
        // Needs SlashObject set. Each call steps 2.5 local units toward the origin while it is
        // more than 10 units away (squared length over 100): at distance 12 it moves to 9.5, and
        // since 9.5 squared is 90.25 the next call does nothing.
        Vector3 offsetDir = SlashObjectOriginPos - SlashObject.transform.localPosition;
        if (offsetDir.sqrMagnitude > 100f)
        {
            SlashObject.transform.localPosition += offsetDir.normalized * 2.5f;
        }
    }

    #endregion

    #region TEST 未实现斩击成功特效


    /// <summary>
    /// 斩击成功特效
    /// </summary>
    /// <returns></returns>
    private IEnumerator SSlashSucceed()
    {
        isPlayingSlash = true;

        // 可以通过模拟时间来计算斩击成功时候每一帧的位置数值，替插值运算节省内存从而节省运算速度
        Transform slash = SlashObject.transform;
        Vector3 euler = slash.eulerAngles;
        Vector3 slashPos = slash.position;
        Vector3 slashScale = slash.localScale;
        Vector3 bumpOffset = Vector3.zero;
        float rotateAmount = slashInitRotatSpeed;
        float velocity = slashVelocity;
        bool Rotate = true, Bump = false, Scale = false;
        int bumpCount = 0;
        float scaleValue = 1f;
        while (true)
        {
            if (Rotate)
            {
                euler.z += rotateAmount;
                if (euler.z < -60f) // 不能卡在180度以上
                {
                    euler.z = -60f;
                    Rotate = false;
                    Bump = true;
                    Scale = true;
                }
                slash.eulerAngles = euler;
                rotateAmount += velocity;
                velocity += slashAcceleration;
            }

            if (Bump)
            {
                bumpOffset.z += UnityEngine.Random.value * 0.1f;
                slash.position = slashPos + bumpOffset;
                bumpCount++;
            }
            if (bumpCount > 6)
            {
                slash.position = slashPos;
                Bump = false;
            }

            if (Scale)
            {
                scaleValue -= Time.deltaTime;
                if (scaleValue <= 0.5f)
                {
                    break;
                }
                slash.localScale = slashScale * scaleValue;
                if (SlashObjectTex != null)
                    SlashObjectTex.alpha -= (1f - scaleValue) * 2f;
            }

            yield return null;
        }

        slash.localPosition = this.SlashObjectOriginPos;
        slash.eulerAngles = Vector3.zero;
        slash.localScale = slashScale;
        if (SlashObjectTex != null)
            SlashObjectTex.alpha = 1f;
        SlashObject.SetActive(false);

        isPlayingSlash = false;
    }

    #endregion


    /// <summary>
    /// 斩击成功表演
    /// </summary>
    /// <returns></returns>
    private IEnumerator SSlashSucceed2()
    {
        if (SlashSucceedTween == null)
            yield break;

        isPlayingSlash = true;
        if (SlashObject.activeSelf)
        {
            SlashObject.transform.localPosition = this.SlashObjectOriginPos;
            SlashObject.SetActive(false);
        }
        SlashSucceedTween.SetActive(true);

        float timer = Time.time + GetSlashSucceedTweenDuration();

        while (Time.time < timer)
        {
            yield return null;
        }

        currentQTE.SlashDelay = false;
        SlashSucceedTween.SetActive(false);
        ResetSlashSucceedTweenObject();

        isPlayingSlash = false;
    }

    /// <summary>
    /// 获取斩击成功特效的动画时间
    /// </summary>
    /// <returns></returns>
    private float GetSlashSucceedTweenDuration()
    {
        float maxTime = 0f;
        if (slashSucceedTweenTextures != null && slashSucceedTweenScales != null && slashSucceedTweenAlphas != null)
        {
            for (int j = 0; j < slashSucceedTweenScales.Length; j++)
            {
                if (slashSucceedTweenScales.Length > j && maxTime < slashSucceedTweenScales[j].duration)
                    maxTime = slashSucceedTweenScales[j].duration;
                if (slashSucceedTweenAlphas.Length > j && maxTime < slashSucceedTweenAlphas[j].duration)
                    maxTime = slashSucceedTweenAlphas[j].duration;
            }
        }
        return maxTime;
    }

    /// <summary>
    /// 播放所有UI动画
    /// </summary>
    private void PlayAllTween()
    {
        if (slashSucceedTweenTextures != null && slashSucceedTweenScales != null && slashSucceedTweenAlphas != null)
        {
            for (int i = 0; i < slashSucceedTweenTextures.Length; i++)
            {
                if (slashSucceedTweenScales.Length > i)
                    slashSucceedTweenScales[i].PlayForward();
                if (slashSucceedTweenAlphas.Length > i)
                    slashSucceedTweenAlphas[i].PlayForward();
            }
        }
    }

    /// <summary>
    /// 重置斩击成功特效
    /// </summary>
    private void ResetSlashSucceedTweenObject()
    {
        if (slashSucceedTweenTextures != null && slashSucceedTweenScales != null && slashSucceedTweenAlphas != null)
        {
            for (int i = 0; i < slashSucceedTweenTextures.Length; i++)
            {
                if (slashSucceedTweenScales.Length > i)
                {
                    slashSucceedTweenTextures[i].transform.localScale = slashSucceedTweenScales[i].from;
                    slashSucceedTweenScales[i].ResetToBeginning();
                    slashSucceedTweenScales[i].enabled = true;
                }
                if (slashSucceedTweenAlphas.Length > i)
                {
                    slashSucceedTweenTextures[i].alpha = slashSucceedTweenAlphas[i].from;
                    slashSucceedTweenAlphas[i].ResetToBeginning();
                    slashSucceedTweenAlphas[i].enabled = true;
                }
            }
        }
    }
}
