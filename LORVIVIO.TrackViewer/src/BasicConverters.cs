/*
 * Declares a class marked with an int-to-string ValueConversion attribute that holds only a
 * parameterless constructor.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace LORVIVIO.TrackViewer
{
    [ValueConversion(typeof(int), typeof(string))]
    class BasicConverters
    {
        public BasicConverters()
        {
        }
    }
}
