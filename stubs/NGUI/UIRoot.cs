// Stand-in for NGUI's UIRoot: scales the UI tree so that its virtual height fills the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles,
    }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;

    // The virtual height: the manual height when constrained, else the screen height.
    internal int activeHeight
    {
        get
        {
            bool constrained = scalingStyle == Scaling.Constrained
                || (scalingStyle == Scaling.ConstrainedOnMobiles && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer));
            int h = constrained ? manualHeight : Screen.height;
            return Mathf.Max(2, h);
        }
    }

    // Two world units span the virtual height, as for an orthographic camera of size 1.
    protected void Update()
    {
        float s = 2f / activeHeight;
        transform.localScale = new Vector3(s, s, s);
    }
}
