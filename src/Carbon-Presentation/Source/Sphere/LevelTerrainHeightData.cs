/*
 * Pairs a worldHeight float with its LevelTierData tier value.
 */
namespace Carbon.Presentation.Unity
{
    public struct LevelTerrainHeightData
    {
        #region Fields

        public float worldHeight;
        public LevelTierData tier;

        #endregion // Fields
    }
}
