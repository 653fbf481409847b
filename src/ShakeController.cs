/*
 * Jitters the object around a base point by adding, each frame, one row of a fixed 30-row table of
 * x/y/z weights scaled by the current amplitude. DoShake starts a timed shake and DoShakeLoop an
 * endless one. Both go through Shake, which only configures a new shake when none is running, so
 * settings passed during an active shake are dropped. LateUpdate drives _Shaking, which steps the
 * table row, ramps amplitude through fade-in, hold and fade-out, and writes base plus offset to
 * the position. StopShake zeroes amplitude and puts the object back on its base point.
 */
using UnityEngine;

//================================================================
// 震動控制
//================================================================
public class ShakeController : MonoBehaviour
{

//================================================================
// 產生震動
//================================================================
	// 震動模式
	private enum EShakeMode 
	{
		SHAKE_X,	//往X方向走
		SHAKE_Y,	//往Y方向走
		SHAKE_Z,	//往Z方向走
		SHAKE_XY,	//往X,Y方向走
		SHAKE_XZ,	//往X,Z方向走
		SHAKE_YZ,	//往Y,Z方向走
		SHAKE_XYZ	//往X,Y,Z方向走
	};

	private bool m_bAlwaysShake; //不會停止的震動?
	private float m_fShakeTime;	//震動時間
	private float m_fShakeTimeCountDown; //震動減少時間
	private float m_fAmplitude; //振福(波動幅度)
	private float m_fAmpRatio; //振福(波動幅度)
	/// <summary>
	/// Row into m_fShakeDisturbance. It stays in 0..29 because _Shaking subtracts 30 once it
	/// reaches 30.
	/// </summary>
	private int m_iShakeCountIdx; //震動次數指標
	private bool m_bEnableShake; //啟動震動
	private Vector3 m_vOriginalPos; //原來的位置
	private EShakeMode m_eShakeMode; //震動模式
	private float m_fAmpRatioFadeIn; //震動強度淡入的比例
	private float m_fAmpRatioFadeOut; //震動強度淡出的比例
	private float m_fTempAmplitude; //震動強度(暫存)
	/// <summary>
	/// Seconds between row steps. Any value below -1 makes the row advance every frame instead of
	/// on a timer.
	/// </summary>
	private float m_fTimePerShake; //每次震動的時間
	private float m_fShakeTimeCount; //震動時間計數
	private float m_fShakeTimeFadeInCountDown; //震動時間淡入計數
	private float m_fShakeTimeFadeOutCountDown; //震動時間淡出計數
	/// <summary>
	/// Kept so the next frame can subtract it from the current position to recover the base point.
	/// </summary>
	private Vector3 m_vLastShakeOffset; //上一次套用的震動位移

	/// <summary>
	/// Thirty rows of x, y and z weights. Columns 0, 1 and 2 feed the x, y and z axes; each weight
	/// is multiplied by m_fAmplitude.
	/// </summary>
	private float[,] m_fShakeDisturbance = {
		{ 1f, 0f, 0.5f	},{-0.35f, 0.105f, 0.7f },
		{ 0.378f, 0.908f, -0.7f }, { 0.951f, -0.309f, 0.4f },
		{ 0.114f, -0.4f, 0.3f },{ -0.76f, 0.5f, 0f },
		{ 0.49f, -0.588f, -0.3f	},{ -0.73f, -0.89f, -0.4f },
		{ 0.669f, 0.743f, 0f },{ 0.08f, -0.809f, 0.1f},
		{ 0.5f ,0.866f, -0.9f },{ -0.47f , -0.114f, 0.4f },
		{ 0.309f, 0.51f, 0.7f },{ -0.208f, 0.28f, -0.3f},
		{ -0.75f, 0.095f, 0.8f },{ 0, 0.4f, -0.2f },
		{ -0.104f, -0.55f, -0.7f },{ 0.308f, 0.278f, 0.2f},
		{ -0.309f, 0.41f, -0.7f },{ 0.407f, 0.214f, -0.3f},
		{ 0.5f, -0.466f, 0f },{ 0.88f, -0.59f, 0.6f },
		{ 0.369f, 0.243f, -0.3f	},{ -0.743f, 0.269f, 0.57f },
		{ -0.29f, -0.18f, 0.32f }, 	{ 0.86f, -0.5f, -0.42f },
		{ 0.24f, 0.207f, 0.7f },{ -0.81f, -0.79f, -0.32f },
		{ -0.21f, 0.208f, -0.89f },	{ -0.9f, -0.55f, 0.4f }
	};

	// 開啟震動迴圈
	public void DoShakeLoop( int iMode = 3, float fFadeIn = 0.0f, float fFadeOut = 0.0f, float fAmp = 0.01f, float fFreq = 0.01f)
	{
		// Set before Shake runs, so it takes effect even when Shake drops the call because a shake
		// is already active.
		m_bAlwaysShake =true;
		// 設定震動狀態
		Shake(iMode, fFadeIn, 1.0f, fFadeOut, fAmp, fFreq);
	}

	// 關閉震動
	public void StopShake()
	{
		m_fAmplitude = 0.0f;
		m_bEnableShake = false;
		// Uses the base point last computed by _Shaking, which removes the offset applied on the
		// last frame.
		transform.position = m_vOriginalPos;
	}

	// 開啟震動
	public void DoShake(int iMode = 3,float fFadeIn = 0.0f, float fDuration = 0.3f, float fFadeOut = 0.0f, float fAmp = 0.01f, float fFreq = 0.01f )
	{
		m_bAlwaysShake =false;
		// 設定震動狀態
		Shake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
	}

	// 震動設定
	private void Shake(int eShakeMode, float fTimeInSecFadeIn, float fTimeInSec, float fTimeInSecFadeOut, float fAmplitude, float fTimePerShake)
	{
		// Only a stopped controller accepts new settings. A running shake keeps its mode,
		// amplitude and timers.
		if (m_bEnableShake == false)
		{
			m_bEnableShake = true;
			m_vOriginalPos = this.transform.position;
			m_vLastShakeOffset = Vector3.zero;
			// The int maps by enum order: the default 3 is SHAKE_XY. A value outside 0..6 matches
			// no switch case in _Shaking, so the offset stays zero.
			m_eShakeMode = (EShakeMode)eShakeMode;
			m_fTempAmplitude = fAmplitude;
			m_fTimePerShake = fTimePerShake;
			// 如果淡入時間為0，則直接顯示
			if (fTimeInSecFadeIn <= 0)
				m_fAmplitude = m_fTempAmplitude;

			// Amplitude gained per second of fade-in. For example, amplitude 0.01 over 0.5 s gives
			// 0.02 per second, starting from the current m_fAmplitude, which is zero at first and
			// after StopShake.
			m_fAmpRatioFadeIn = fTimeInSecFadeIn<=0 ? (0) : (m_fTempAmplitude / fTimeInSecFadeIn);
			m_fAmpRatioFadeOut = fTimeInSecFadeOut<=0 ? (0) : (m_fTempAmplitude / fTimeInSecFadeOut);
			m_fShakeTimeFadeInCountDown = fTimeInSecFadeIn;
			m_fShakeTimeCountDown = fTimeInSec;

			// A zero fade-out still gets a 0.03 s countdown. With a ratio of 0, the shake runs
			// that long at full amplitude before stopping.
			if (fTimeInSecFadeOut != 0)
				m_fShakeTimeFadeOutCountDown = fTimeInSecFadeOut;
			else
				m_fShakeTimeFadeOutCountDown = 0.03f;
		}
	}

	// 每個週期震動
	void _Shaking()
	{
		float fTimeElapse = Time.deltaTime;

		if (m_bEnableShake)
		{
			// The base is re-read every frame from the current position minus last frame's offset,
			// so this frame's offset is added on top of wherever the object now is.
			m_vOriginalPos = this.transform.position - m_vLastShakeOffset;
			// 看-1代表一直震動。
			if (m_fTimePerShake >= -1f)
			{
				m_fShakeTimeCount += fTimeElapse;
				// 超過變動週期 + +
				if (m_fShakeTimeCount >= m_fTimePerShake)
				{
					m_iShakeCountIdx++;
					// Resetting to zero rather than subtracting the period drops any overshoot, so
					// at most one row step happens per frame.
					m_fShakeTimeCount = 0;
				}
			}	
			else
				m_iShakeCountIdx++;
			// 超過數量從頭計算
			if (m_iShakeCountIdx >= 30)
				m_iShakeCountIdx -= 30;

			// 震動淡入(往前)
			if (m_fShakeTimeFadeInCountDown > 0)
			{
				// The phases are exclusive through else-if, and the last fade-in frame adds a full
				// deltaTime. The amplitude can therefore end slightly above the requested value.
				m_fShakeTimeFadeInCountDown -= fTimeElapse;
				m_fAmplitude += m_fAmpRatioFadeIn * fTimeElapse;
			}
			// 震動持續
			else if (m_fShakeTimeFadeInCountDown <= 0 && m_fShakeTimeCountDown > 0)
			{
				m_fShakeTimeCountDown -= fTimeElapse;
			}
			// 震動淡出
			else if (m_fShakeTimeCountDown <= 0)
			{
				// This branch runs on every frame once the hold has ended, including for loops. A
				// loop with no fade-out has a ratio of 0, so its amplitude holds.
				m_fShakeTimeFadeOutCountDown -= fTimeElapse;
				m_fAmplitude -= m_fAmpRatioFadeOut * fTimeElapse;
			}

			// 震動幅度
			Vector3 vShakeMovent = new Vector3();
			// The mode decides which axes receive their table weight. The other axes stay at zero
			// from the new Vector3.
			switch (m_eShakeMode)
			{
				case EShakeMode.SHAKE_X:
					vShakeMovent.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
					break;
				case EShakeMode.SHAKE_Y:
					vShakeMovent.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
					break;
				case EShakeMode.SHAKE_Z:
					vShakeMovent.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
					break;
				case EShakeMode.SHAKE_XY:
					vShakeMovent.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
					vShakeMovent.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
					break;
				case EShakeMode.SHAKE_XZ:
					vShakeMovent.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
					vShakeMovent.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
					break;
				case EShakeMode.SHAKE_YZ:
					vShakeMovent.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
					vShakeMovent.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
					break;
				case EShakeMode.SHAKE_XYZ:
					vShakeMovent.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
					vShakeMovent.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
					vShakeMovent.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
					break;
			}

			// The raw offset is stored before the base is added, because the next frame subtracts
			// exactly this value.
			m_vLastShakeOffset = vShakeMovent;
			// An offset is applied while a fade-in, hold or fade-out countdown remains, and always
			// for a loop. After that, a one-shot shake restores the position and stops.
			if (m_fShakeTimeFadeInCountDown > 0 && m_bEnableShake)
			{
				vShakeMovent = m_vOriginalPos + vShakeMovent;
			}
			else if (m_fShakeTimeCountDown > 0 && m_bEnableShake)
			{
				vShakeMovent = m_vOriginalPos + vShakeMovent;
			}
			else if (m_fShakeTimeFadeOutCountDown > 0 && m_bEnableShake)
			{
				vShakeMovent = m_vOriginalPos + vShakeMovent;
			}
			else if (!m_bAlwaysShake)
			{
				// A one-shot shake ends here. StopShake restores the base and clears the flag, and
				// the return skips writing the offset position.
				this.StopShake();
				
				return;
			}
			else
			{
				vShakeMovent = m_vOriginalPos + vShakeMovent;
			}
			this.transform.position = vShakeMovent;
		}
	}

	// Update is called once per frame
	void LateUpdate () {
		// 開啟震動
		if (m_bEnableShake)
			_Shaking();
	}
}
