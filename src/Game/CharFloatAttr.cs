/*
 * Keeps one float per AttrType in a fixed array read and changed by enum index; the array is sized
 * from all enum values, so Max also has a slot.
 */
namespace Game
{
	public class CharFloatAttr
    {
        public enum AttrType
        {
            AtkSpeed,
            MoveSpeed,
			MoveAnimationSpeed,
            AtkRange,
            AR,
			MR,

            Max,
        }

        private float[] m_Attrs = new float[System.Enum.GetValues(typeof(AttrType)).Length];

        public CharFloatAttr()
        {
            ResetValues(0f);
        }

        public void ResetValues(float fValue)
        {
            for (int i = 0; i < m_Attrs.Length; ++i)
            {
                m_Attrs[i] = fValue;
            }
        }

        public float GetValue(AttrType type)
        {
            return m_Attrs[(int)type];
        }
        public void SetValue(AttrType type, float fValue)
        {
            m_Attrs[(int)type] = fValue;
        }

        public void AddValue(AttrType type, float fValue)
        {
            m_Attrs[(int)type] += fValue;
        }

        /// <summary>
        /// Copies each value into this object's own array, so later changes to source don't reach
        /// it; both arrays have the same length.
        /// </summary>
        public void Clone(CharFloatAttr source)
        {
            for (int i = 0, iLength = this.m_Attrs.Length; i < iLength; ++i)
            {
                this.m_Attrs[i] = source.m_Attrs[i];
            }
        }

    }
}
