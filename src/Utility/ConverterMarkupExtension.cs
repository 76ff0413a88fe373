/*
 * Lets a value converter be used directly as a XAML markup extension. ProvideValue creates one T
 * on its first call and returns that same instance afterwards. Because the field is static in a
 * generic class, each closed type T has its own instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PitBoardManager.Utility
{
    public abstract class ConverterMarkupExtension<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        #region Private Fields

        private static T _converter = null;

        #endregion

        #region Public Methods

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new T());
        }

        #endregion
    }
}
