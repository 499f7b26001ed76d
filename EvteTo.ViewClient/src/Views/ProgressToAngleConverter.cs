namespace EvteTo.ViewClient.Views
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Converts the progressbar value to an angle value to be used along with eclipse data
    /// </summary>
    public class ProgressToAngleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Forward convert
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be a boxed double and values[1] the ProgressBar. For example, 50 on a
            // 0–100 bar gives 359.999 × 0.5 = 179.9995 degrees. At 100 the angle stops at 359.999
            // rather than 360.
            double progressValue = (double)values[0];
            ProgressBar pb = values[1] as ProgressBar;
            return (359.999d) * (progressValue / (pb.Maximum - pb.Minimum));
        }

        /// <summary>
        /// Backward Convert not required. hence not implemented.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only usable in one-way bindings; a write-back throws.
            throw new NotImplementedException();
        }
    }
}
