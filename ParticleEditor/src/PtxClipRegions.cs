/*
 * Keeps a static list of per-texture grid sizes, selects one entry by texture name and computes a
 * frame count from the selected entry's columns and rows. GetCurrTexNumFrames reads whichever
 * entry SetCurrTexIndex last matched, or entry 0 by default.
 */
using System.Collections;

namespace ParticleEditor
{
    public class PtxClipRegionData
    {
        public int m_numTexCols;
        public int m_numTexRows;
        public string m_textureName = "";

        public PtxClipRegionData()
        {
            m_numTexCols = 0;
            m_numTexRows = 0;
        }
    }

    public class PtxClipRegions
    {
        public static ArrayList m_clipRegionData = new ArrayList();
        public static int m_currTexIndex = 0;

        /// <summary>
        /// The first matching entry wins; with no match, m_currTexIndex keeps its previous value.
        /// </summary>
        public static void SetCurrTexIndex(string textureName)
        {
            for (var i = 0; i < m_clipRegionData.Count; i++)
            {
                var data = (PtxClipRegionData) m_clipRegionData[i];
                if (data.m_textureName == textureName)
                {
                    m_currTexIndex = i;
                    return;
                }
            }
        }

        public static int GetCurrTexNumFrames()
        {
            var data = (PtxClipRegionData) m_clipRegionData[m_currTexIndex];
            // For example, 4 columns by 2 rows gives 8 cells and returns 7.
            return data.m_numTexCols*data.m_numTexRows - 1;
        }
    }
}
