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

    /// <summary>
    /// Every custom pose in the scene plays at the game's speed.
    /// </summary>
    public void ChangeSpeed(float speed)
    {
        foreach (CustomBscPoseController controller in UnityEngine.Object.FindObjectsOfType<CustomBscPoseController>())
        {
            if (controller.CustomBscPoseAnimation != null)
                controller.CustomBscPoseAnimation.AnimationSpeed = speed;
        }
    }

    /// <summary>
    /// Closes the controller of this effect and owner.
    /// </summary>
    public void Close(int effectID, int ownerInstanceID)
    {
        foreach (CustomBscPoseController controller in UnityEngine.Object.FindObjectsOfType<CustomBscPoseController>())
        {
            if (controller.EffectID == effectID && controller.OwnerInstanceID == ownerInstanceID)
                UnityEngine.Object.Destroy(controller.gameObject);
        }
    }

    /// <summary>
    /// Closes every controller the owner started.
    /// </summary>
    public void Close(CharController owner)
    {
        int ownerInstanceID = owner.GetInstanceID();
        foreach (CustomBscPoseController controller in UnityEngine.Object.FindObjectsOfType<CustomBscPoseController>())
        {
            if (controller.OwnerInstanceID == ownerInstanceID)
                UnityEngine.Object.Destroy(controller.gameObject);
        }
    }
}
