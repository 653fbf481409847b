// Stand-in for UnityEngine.LayerMask: a bit mask of layers, and the project's layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers (0-7), then the layers the game's scripts name, as a project's tag manager would list them.
        private static readonly string[] s_layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "GUI", "Player", "PlayerSFX", "Actor", "ActorSFX", "Enemy", "EnemyUnlight", "Friend",
            "DeathCollide", "DestroyObject", "HideWall", "Lighting", "SceneTerrain", "blurplane"
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // The layer's index, or -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(s_layerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
