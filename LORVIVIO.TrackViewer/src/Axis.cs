namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// The axis a timeline or binding works on. Horizontal and Vertical name the same axes as X and
    /// Y.
    /// </summary>
    public enum Axis
    {
        X = 0,
        Y = 1,
        Horizontal = X,
        Vertical = Y
    }
}
