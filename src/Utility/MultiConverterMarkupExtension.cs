/*
 * Lets a multi-value converter be used directly as a XAML markup extension. ProvideValue lazily
 * creates one T and returns it on every later call. The static field gives each closed type T a
 * separate instance shared by all its XAML uses.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PitBoardManager.Utility
{
    public abstract class MultiConverterMarkupExtension<T> : MarkupExtension, IMultiValueConverter where T : class, new()
    {
        #region Private Fields

        private static T _converter = null;

        #endregion

        #region Public Methods

        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public abstract object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new T());
        }

        #endregion
    }
}
