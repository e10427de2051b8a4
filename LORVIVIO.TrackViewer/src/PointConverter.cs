using System;
using System.Globalization;
using System.Windows.Data;
using LORVIVIO.TrackViewer;

namespace LORVIVIO.TrackViewer
{
    [ValueConversion(typeof(float), typeof(float))]
    public class PointConverter : IValueConverter
    {
        #region IValueConverter Interface Methods
        /// <summary>
        /// Converts from 0-1 float determined by the length of the data when displayed to a displayable time value - this is what the user sees in the appropriate TextBox
        /// </summary>
        /// <param name="value">This is the object being converted - it is the value determined by the user's input (or programatic set) 
        ///                     to the Track.Points property</param>
        /// <returns>The value scaled into the display range of the axis</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                // The parameter must be a PointConverterDataContainer; any other type throws on
                // this cast.
                PointConverterDataContainer lConverterData = (PointConverterDataContainer)parameter;
                // Maps a 0-1 phase into the axis range, e.g. 0.25 with XMin 0 and XMax 200 shows
                // as 50.
                if (lConverterData.OpAxis == Axis.X)
                    return ((double)value) * (lConverterData.CommonData.XMax - lConverterData.CommonData.XMin) + lConverterData.CommonData.XMin;
                else
                    return ((double)value) * (lConverterData.CommonData.YMax - lConverterData.CommonData.YMin) + lConverterData.CommonData.YMin;
            }
            else
            {
                // With no parameter the value passes through unscaled and must already be a
                // double.
                return (double)value;
            }
        }

        /// <summary>
        /// Converts from a user displayed time value to a 0-1 value
        /// </summary>
        /// <param name="value">The value from the TextBox - what the user sees displayed in the TextBox</param>
        /// <returns>The 0-1 float descriptor of the x value of the data point</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                // The parameter must be a PointConverterDataContainer; any other type throws on
                // this cast.
                PointConverterDataContainer lConverterData = (PointConverterDataContainer)parameter;
                // The value must arrive boxed as a decimal. This inverts Convert, e.g. 50 with
                // XMin 0 and XMax 200 gives 0.25; equal Min and Max divide by zero.
                if (lConverterData.OpAxis == Axis.X)
                    return ((Decimal.ToDouble((decimal)value) - lConverterData.CommonData.XMin) / (lConverterData.CommonData.XMax - lConverterData.CommonData.XMin));
                else
                    return ((Decimal.ToDouble((decimal)value) - lConverterData.CommonData.YMin) / (lConverterData.CommonData.YMax - lConverterData.CommonData.YMin));
            }
            else
            {
                // With no parameter the value must already be a boxed double.
                return (double)value;
            }
        }
        #endregion IValueConverter Interface Methods
    }
}
