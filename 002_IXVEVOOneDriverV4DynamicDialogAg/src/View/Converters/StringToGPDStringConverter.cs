namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using IXVEVO.OneDriver.V4.DynamicDialogAgent.Model;

    /// <summary>
    /// Turns an IDS key into the driver's (GPD) string; other text passes through.
    /// </summary>
    public class StringToGPDStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StringDictionary.Instance.GetString(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
