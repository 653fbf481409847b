/*
 * Shakes an object back and forth along one axis with a shrinking amplitude, worked out in camera
 * space. ShakeObject starts a shake and picks its axis and amplitude. Each Update eases the offset
 * from the last swing target toward the next; when a swing completes, the direction flips, the
 * amplitude drops by 0.025 and a new target is set, until the amplitude falls below zero. The
 * result sits in m_vOffset and, when asked for, is also added to the transform, which returns to
 * its starting position when the shake ends, while a character in the air or dead cancels it.
 */
using UnityEngine;

public class ShakeGameObject : MonoBehaviour {

    Transform controlTransform;
    Vector3 oriPos;

    float fHeightOffset;

    Vector3 vTargetPos = Vector3.zero;
    Vector3 vLastPos = Vector3.zero;
    const float c_OffsetMax = 0.2f;					// 偏移量最大幅度
    const float c_OffsetMax_Gravity = 0.2f;			// 偏移量最大幅度
    const float c_LerpTimer = 1f;					// Lerp时间(config未配置的默认值)
    public Vector3 m_vOffset = Vector3.zero;		// 偏移量

    public float m_OffsetMax;						// 偏移量最大幅度(每次的最大值)
    public float m_LerpTimer;						// Lerp时间
    float m_fLerpTimer;								// Lerp控制器
    float m_fAlterNag = 1f;							// 振幅因子
    /// <summary>
    /// Current amplitude; any negative value means no shake is running.
    /// </summary>
    float m_fTampOffset = -1;						// 临时偏移量

    private bool isUI;

    enum xyzShakeMode
    {
        X,		// 左右晃动
        Y,		// 缩放晃动
        Z		// 上下晃动
    }

    CharController m_charcontrol;
    xyzShakeMode _xyzShakeMode;
    bool m_needUpdatePos;			// 会影响游戏对象的postion
    bool m_useGravity;				// 使用重力

    /// <summary>
    /// Call this before Start runs, so Start skips its own setup and the shake moves the given UI
    /// transform instead.
    /// </summary>
    public void SetIsUI(Transform uiTransform)
    {
        isUI = true;
        controlTransform = uiTransform;
        oriPos = controlTransform.position;
    }

    void Start () 
    {
        if (!isUI)
        {
            controlTransform = transform;
            if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.GridSystem != null)
            {
                // 根据高度判定调整偏移量
                Grid grid = TELRIRELMainController.Instance.GridSystem.GetGrid(controlTransform.position);
                if (grid != null) 
                {
                    fHeightOffset = grid.GridHeight + 0.1f;
                }
            }

            // 初始化角色影响控制器
            if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.iCtrlManager != null)
            {
                m_charcontrol = TELRIRELMainController.Instance.iCtrlManager.GetCharController(gameObject, CampType.None);
            }
            else
            {
                m_charcontrol = transform.GetComponent<CharController>();
            }
        }

        oriPos = controlTransform.position;
    }

    void Update () 
    {
        if (Camera.main == null) {
            return;
        }

        // 判定角色是否处于浮空中
        if (m_charcontrol != null)
        {
            if (m_charcontrol.CharAnimation.IsPlayingAirMotion || 
				m_charcontrol.CharAnimation.IsPlayingAirDownWait ||
				m_charcontrol.IsDead)
            {
                m_vOffset = Vector3.zero;
                m_fTampOffset = -1;
                return;
            }
        }
		
		// While paused the offset is zero, but neither the lerp timer nor the amplitude advances,
		// so the shake resumes where it stopped.
		if (m_fTampOffset >= 0 && !PauseController.Instance.IsPauseGame)
        {			
			if(m_fLerpTimer <= 1f)
			{
				Vector3 vTampTarget = Vector3.Lerp(vLastPos, vTargetPos, Mathf.Clamp01(m_fLerpTimer));
				// The lerped point is turned from camera space into world space, and then every
				// axis but the chosen one is dropped from the world result.
				m_vOffset = Camera.main.transform.TransformDirection(vTampTarget);
                m_fLerpTimer += 0.4f * PauseController.Instance.TimeFlowSpeed;
                if (_xyzShakeMode == xyzShakeMode.X)
                {
                    m_vOffset = new Vector3(m_vOffset.x, 0, 0);
                }
                else if (_xyzShakeMode == xyzShakeMode.Y)
                {
                    m_vOffset = new Vector3(0, m_vOffset.y, 0);
                }
                else if (_xyzShakeMode == xyzShakeMode.Z)
                {
                    m_vOffset = new Vector3(0, 0, m_vOffset.z);
                }
			}
			else
			{
				// 振幅因子
				m_fAlterNag = -m_fAlterNag;						
				vLastPos = vTargetPos;		
				// With the default 0.2 the targets run -0.175, +0.15, -0.125 and so on, though the
				// first sign depends on m_fAlterNag, which carries over from the previous shake.
				m_fTampOffset -= 0.025f;

                if (_xyzShakeMode == xyzShakeMode.X)
                {
                    vTargetPos = new Vector3(m_fTampOffset * m_fAlterNag, 0, 0);
                }
                else if (_xyzShakeMode == xyzShakeMode.Y)
                {
                    vTargetPos = new Vector3(0, m_fTampOffset * m_fAlterNag, 0);
                }
                else if (_xyzShakeMode == xyzShakeMode.Z)
                {
                    vTargetPos = new Vector3(0, 0, m_fTampOffset * m_fAlterNag);
                }

				// Above an amplitude of 0.1 the timer restarts at 1 at time speed 1, so each swing
				// shows one frame at its full target; below it the timer starts at amplitude times
				// 10, so 0.025 starts at 0.25 and shows frames 0.25 and 0.65 of the way there.
				m_fLerpTimer = 0f + Mathf.Clamp01(m_fTampOffset * 10) * PauseController.Instance.TimeFlowSpeed;
			}
        }
		else
		{
			m_vOffset = Vector3.zero;
		}
        
        // 摄相机的偏移改变玩家位置
        if (m_needUpdatePos)
        {
            if (m_fTampOffset >= 0)
            {
                // The offset is added every frame, not assigned, so movement builds up. Once idle
                // the position snaps back once to oriPos, which is taken when the shake starts.
                controlTransform.position += m_vOffset * PauseController.Instance.TimeFlowSpeed;
            }
            else
            {
                controlTransform.position = oriPos;
                m_needUpdatePos = false;
            }
        }
    }

    public void ShakeObject(bool pUseGravity = false, bool pNeedUpdatePos = false, int pMode = (int)xyzShakeMode.X, float pOffset = 0, float pLerpTimer = 0)
    {
        // A call made while a shake is running is ignored; a zero offset or lerp time falls back
        // to the defaults, and the start position is captured here for the restore.
        if (m_fTampOffset < 0)
        {
            if (pOffset == 0 && !pUseGravity)
            {
                pOffset = c_OffsetMax;
            }
            if (pOffset == 0 && pUseGravity)
            {
                pOffset = c_OffsetMax_Gravity;
            }

            if (pLerpTimer == 0)
            {
                pLerpTimer = c_LerpTimer;
            }
			
			_xyzShakeMode = (xyzShakeMode)pMode;
            m_needUpdatePos = pNeedUpdatePos;
            if (controlTransform != null)
            {
                oriPos = controlTransform.position;
            }
            m_useGravity = pUseGravity;
            m_fTampOffset = pOffset;
            m_OffsetMax = pOffset;
            m_fLerpTimer = pLerpTimer;
        }
    }
}
