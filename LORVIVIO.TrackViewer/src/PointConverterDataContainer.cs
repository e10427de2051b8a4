namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// Common data container for the binding converters to properly convert units and accurately reflect point data
    /// </summary>
    public class PointConverterDataContainer
    {
        #region Properties
        /// <summary>
        /// The common track data holding the axis ranges
        /// </summary>
        public CommonTrackData CommonData
        { get; set; }

        /// <summary>
        /// Indicates whether this binding is on the h or v axes
        /// </summary>
        public Axis OpAxis
        { get; set; }
        #endregion Properties
    }
}
