using UnityEngine;

/// <summary>
/// Team power popup: shows the change from the old power and counts up or down to the new one,
/// then removes itself.
/// </summary>
public class UIForce : MonoBehaviour
{
    public UILabel m_Change;
    public GameObject m_Add;
    public GameObject m_Sub;
    public UINumberAnimation m_PowerAnimation;

    public void Init(int old, int power)
    {
        int difference = power - old;
        m_Add.SetActiveSafe(difference > 0);
        m_Sub.SetActiveSafe(difference < 0);
        m_Change.text = Mathf.Abs(difference).ToString();
        m_PowerAnimation.Play(old, power, 0.3f, () =>
        {
            Destroy(gameObject, 0.5f);
        });
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
