using UnityEngine;

/// <summary>
/// Loading step of the fighting scene; looks up effect values by level.
/// </summary>
public class TELRIRELLoadingState : MonoBehaviour
{
    /// <summary>
    /// Reads the EffectValue row picked for the level, with Value interpolated between rows.
    /// Returns false, with a null table, when the id has no rows or the level is below 1.
    /// </summary>
    public static bool TryGetEffectValue(int valueID, int level, out EffectValueTable effectValue)
    {
        int index;
        int value;
        if (!CommonData.Instance.TryGetEffectValueIndexAndValue(valueID, level, out index, out value))
        {
            effectValue = null;
            return false;
        }
        effectValue = new EffectValueTable(valueID, index);
        effectValue.Value = value;
        return true;
    }
}
