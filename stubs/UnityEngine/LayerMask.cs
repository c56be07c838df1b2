// Stand-in for the Unity engine: LayerMask and the project's layer names.
namespace UnityEngine
{
    public partial struct LayerMask
    {
        // The engine's built-in layers, then the game's own (Wall, Enemy, Spell, Clutter, Player); a new name takes the next free slot.
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Wall", "Enemy", "Spell", "Clutter", "Player", "", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        /// <summary>
        /// Holds a layer bit mask as an int that converts to and from int implicitly.
        /// </summary>
        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Names)
            {
                int free = -1;
                for (int i = 0; i < s_Names.Length; i++)
                {
                    if (s_Names[i] == layerName)
                    {
                        return i;
                    }
                    // Unlike Unity, which returns -1 for a name the project does not define, this
                    // stub stores an unknown name in the first empty slot from 8 onward. Later
                    // calls then return that index.
                    if (free < 0 && i >= 8 && s_Names[i] == "")
                    {
                        free = i;
                    }
                }
                if (free >= 0)
                {
                    s_Names[free] = layerName;
                }
                return free;
            }
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        }
    }
}
