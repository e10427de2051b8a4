using System.Windows.Controls;
using System.Windows;

namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// A container class for the timelines - providing convenient notification and update on
    /// resizing and moving the grid
    /// </summary>
    struct Timelines
    {
        #region Properties
        private WindowedTimeLine _Horiz;
        public WindowedTimeLine Horiz
        {
            get
            {
                return _Horiz;
            }
            set
            {
                if (value != _Horiz)
                {
                    _Horiz = value;
                }
            }
        }

        private WindowedTimeLine _Vert;
        public WindowedTimeLine Vert
        {
            get
            {
                return _Vert;
            }
            set
            {
                if (value != _Vert)
                {
                    _Vert = value;
                }
            }
        }
        #endregion Properties
    }
}
