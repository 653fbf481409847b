/*
 * Stores one int per AttrType, Max included, inside an AntiCheat_IntArray and offers get, set and
 * add by enum index.
 */
namespace Game
{
    public class CharIntAttr
    {
        public enum AttrType
        {
            MaxHP,
            MaxMP,
            MaxUC,
            STR,
            INT,
            AGI,
            VIT,
            HP_RECOVER,
            MP_RECOVER,
            ARP,
            MRP,
            CRI,
            CR,
            CRIADDamage,
            CRIAPDamage,
            MaxArrow,

            AD,
            MoreAD,
            ADLifeSteal,
            AP,
            MoreAP,
            APLifeSteal,
            HPRecoverPerKill,
            MPRecoverPerKill,
            MaxResist,
			Aggro,
			
            Max,
        }

		// 角色屬性
		// (不用ushort避免答案為負數的時候會被轉成65535等垃圾資料)
		public AntiCheat_IntArray m_Attrs;

        public CharIntAttr()
        {
            ResetValues(0);
        }

        void ResetValues(int iValue)
        {
			// The array is created only on the first reset; later resets overwrite its values in
			// place.
			if (this.m_Attrs == null)
			{
				this.m_Attrs = new AntiCheat_IntArray(new int[System.Enum.GetValues(typeof(AttrType)).Length]);
			}

			for (int i = 0; i < m_Attrs.Length; ++i)
            {
                m_Attrs[i] = iValue;
            }
        }

        public void SetValue(AttrType type, int val)
        {
            m_Attrs[(int)type] = val;
        }

        public void AddValue(AttrType type, int val)
        {
            // Reads and writes back through the AntiCheat_IntArray indexer, one index per call.
            m_Attrs[(int)type] = m_Attrs[(int)type] + val;
        }

        public int GetValue(AttrType type)
        {
            return (int)m_Attrs[(int)type];
        }

        public void Clone(CharIntAttr source)
        {
            // Replaces the array with a new AntiCheat_IntArray built from the source's, unlike
            // CharFloatAttr.Clone, which writes into the existing array.
            this.m_Attrs = new AntiCheat_IntArray(source.m_Attrs);
        }

    }
}
