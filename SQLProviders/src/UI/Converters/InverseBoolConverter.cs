/*
 * Supplies a WPF binding converter that negates a bool in both directions, so a control's state
 * can be bound to the opposite of a flag.
 */
namespace SQLProviders.UI.Converters
{
    #region Usings

    using System;
    using System.Windows.Data;

    #endregion Usings

    public class InverseBoolConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return InvertValue(value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return InvertValue(value);
        }

        /// <summary>
        /// Any value that is not a bool, including null, becomes false rather than throwing.
        /// </summary>
        private bool InvertValue(object value)
        {
            bool valueReturned = false;
            if ((value != null) && (value is bool))
            {
                valueReturned = !(bool)value;
            }
            return valueReturned;
        }
        #endregion Methods
    }
}
