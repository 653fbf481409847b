using UnityEngine;
using System;

/// <summary>
/// Walks a character along a set path (an elevator ride, a secret way or a scripted move).
/// </summary>
public class CharElevatorAI : MonoBehaviour
{
    CharController m_Char;
    readonly System.Collections.Generic.List<Vector3> m_Path = new System.Collections.Generic.List<Vector3>();
    Action m_OnArrived;
    float m_fStartTime;

    public void Init()
    {
        m_Char = GetComponent<CharController>();
        m_Path.Clear();
        m_OnArrived = null;
    }

    /// <summary>
    /// The character walks straight to the position; onArrived once it stands there.
    /// </summary>
    public void MoveTo(Vector3 position, Action onArrived)
    {
        m_Path.Clear();
        m_Path.Add(position);
        m_OnArrived = onArrived;
        m_fStartTime = Time.time;
    }

    /// <summary>
    /// After delay seconds the character goes along the secret way's points in turn.
    /// </summary>
    public void StartSecretWay(GameObject[] path, float delay)
    {
        m_Path.Clear();
        for (int i = 0; i < path.Length; i++)
        {
            m_Path.Add(path[i].transform.position);
        }
        m_OnArrived = null;
        m_fStartTime = Time.time + delay;
    }

    void Update()
    {
        if (m_Path.Count == 0 || Time.time < m_fStartTime)
            return;
        Vector3 to = m_Path[0] - m_Char.Position;
        to.y = 0f;
        float step = m_Char.GetMoveSpeed() * Time.deltaTime;
        if (to.magnitude <= step)
        {
            m_Char.SetPosition(new Vector3(m_Path[0].x, m_Char.Position.y, m_Path[0].z));
            m_Path.RemoveAt(0);
            if (m_Path.Count == 0 && m_OnArrived != null)
            {
                Action onArrived = m_OnArrived;
                m_OnArrived = null;
                onArrived();
            }
            return;
        }
        m_Char.Face = to.normalized;
        m_Char.SetPosition(m_Char.Position + to.normalized * step);
    }
}
