/*
 * Loads its XAML layout when constructed; the PreviewMouseDown override has an empty body and adds
 * no handling of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVIVIO.TrackViewer
{
	/// <summary>
	/// Interaction logic for TrackGroupControl.xaml
	/// </summary>
	public partial class TrackGroupControl : UserControl
	{
		public TrackGroupControl()
		{
			this.InitializeComponent();
		}

		protected override void OnPreviewMouseDown( MouseButtonEventArgs e )
		{
		}
	}
}
