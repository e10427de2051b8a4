// Stand-in for the DecimalUpDown control of the LORVIVIO.Base.Windows library, which is not to be
// had here: only what the track viewer's KeyDataPresenter uses. A text box edits Value, and two
// buttons step it; Value is a decimal.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace LORVIVIO.Base.Windows.Controls
{
    public class DecimalUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(DecimalUpDown),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public DecimalUpDown()
        {
            TextBox text = new TextBox();
            // The text box commits on losing focus, or at once through its binding's UpdateSource.
            text.SetBinding(TextBox.TextProperty, new Binding("Value") { Source = this, Converter = new TextConverter() });

            // The buttons take no focus, so Return still comes from the text box.
            RepeatButton up = new RepeatButton() { Content = "+", Width = 18, Focusable = false };
            RepeatButton down = new RepeatButton() { Content = "-", Width = 18, Focusable = false };
            up.Click += delegate { Step(0.1m); };
            down.Click += delegate { Step(-0.1m); };

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(up, Dock.Right);
            DockPanel.SetDock(down, Dock.Right);
            panel.Children.Add(up);
            panel.Children.Add(down);
            panel.Children.Add(text);
            Content = panel;
        }

        private void Step(decimal delta)
        {
            Value += delta;
        }

        private class TextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ((decimal)value).ToString("0.####", CultureInfo.InvariantCulture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                decimal d;
                if (decimal.TryParse((string)value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return d;
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
