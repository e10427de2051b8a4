/*
 * Hosts the X and Y coordinate text boxes bound to the shared CommonTrackData. Init must run
 * before use: it sets the grid's DataContext and gives both PointConverterDataContainer resources
 * the data and their axis, so displayed values are scaled by the axis ranges. Pressing Enter in
 * either box pushes the text to its binding source. Mouse events are marked handled so they do not
 * bubble to the containing elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORVIVIO.Base.Windows.Controls;

namespace LORVIVIO.TrackViewer
{
    /// <summary>
    /// Interaction logic for KeyDataPresenter.xaml
    /// </summary>
    public partial class KeyDataPresenter : UserControl
    {
        #region Construction
        public KeyDataPresenter()
        {
            InitializeComponent();
        }
        #endregion Construction

        #region Methods
        /// <summary>
        /// Each call attaches the key handlers again, so calling it twice runs the handler twice
        /// per key.
        /// </summary>
        public void Init(CommonTrackData data)
        {
            XCoord.PreviewKeyUp += CoordTextBox_KeyUp;
            YCoord.PreviewKeyUp += CoordTextBox_KeyUp;

            keyDataGrid.DataContext = data;

            ((PointConverterDataContainer)this.Resources["_PointConverterDataContainerX"]).CommonData = data;
            ((PointConverterDataContainer)this.Resources["_PointConverterDataContainerX"]).OpAxis = Axis.X;
            ((PointConverterDataContainer)this.Resources["_PointConverterDataContainerY"]).CommonData = data;
            ((PointConverterDataContainer)this.Resources["_PointConverterDataContainerY"]).OpAxis = Axis.Y;
        }
        #endregion Methods
        
        #region UI Overrides
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Marking the event handled stops it from bubbling to ancestor elements.
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            e.Handled = true;
        }

        #endregion UI Overrides

        #region UI CallBacks
        private void CoordTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Return commits the edit at once by pushing the text into the bound property. The
            // sender must be a TextBox with a binding on Text.
            if (e.Key == Key.Return)
            {
                (e.OriginalSource as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        #endregion UI CallBacks
    }
}
