using System.Collections.Generic;

/// <summary>
/// Keeps the custom pose controllers alive in a fight, so they follow the game speed and close
/// with their effect or owner.
/// </summary>
public class CustomBscPoseManager
{
    static CustomBscPoseManager m_Instance;

    public static CustomBscPoseManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new CustomBscPoseManager();
            return m_Instance;
        }
    }

    public void ChangeSpeed(float speed)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Closes the controller of this effect and owner.
    /// </summary>
    public void Close(int effectID, int ownerInstanceID)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Closes every controller the owner started.
    /// </summary>
    public void Close(CharController owner)
    {
        throw new System.NotImplementedException();
    }
}
