/*
 * One-way WPF value converters that turn row settings into display values. Most of the inputs are
 * short strings such as the type codes "TXT", "IMG" and "FLG", colour names and size words, and
 * the outputs are Visibility values, image paths, font family references, sizes, thicknesses,
 * brushes and opacities. Each class derives from ConverterMarkupExtension of itself, so XAML can
 * use it directly as a markup extension and gets one shared instance per converter type. Every
 * ConvertBack throws NotSupportedException, so bindings using these converters must be one-way.
 * The string-matching converters compare case-sensitively and fall back to a fixed result for any
 * unmatched value.
 */
using System;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using PitBoardManager.Utility;

namespace PitBoardManager.Models
{
    #region Visibility
    /// <summary>
    /// Shows the element only for the "FLG" type. Any other string, including null, gives Hidden,
    /// which keeps the element's layout space. A non-string value throws InvalidCastException at
    /// the cast.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FlagVisibility : ConverterMarkupExtension<FlagVisibility>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if((string)value == "FLG")
                return Visibility.Visible;
            return Visibility.Hidden;
        }

        /// <summary>
        /// Conversion back from the view is not supported here or in any converter in this file.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// The value must be a boxed bool; null or any other type throws at the unboxing cast. False
    /// gives Hidden rather than Collapsed.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolVisibility : ConverterMarkupExtension<BoolVisibility>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if((bool)value)
                return Visibility.Visible;
            return Visibility.Hidden;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Same rule as FlagVisibility, but for the "IMG" type.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class ImageVisibility : ConverterMarkupExtension<ImageVisibility>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if((string)value == "IMG")
                return Visibility.Visible;
            return Visibility.Hidden;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Uses Collapsed rather than Hidden, so a non-text row gives up its layout space instead of
    /// leaving a gap.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class TextVisibility : ConverterMarkupExtension<TextVisibility>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if((string)value == "TXT")
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Inverse of TextVisibility: "TXT" collapses the element, and every other string, including
    /// null, leaves it Visible.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class NotTextVisibility : ConverterMarkupExtension<NotTextVisibility>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if((string)value == "TXT")
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Builds "FLG_" plus the upper-cased code plus ".BMP" and returns it only if that file is
    /// compiled into the assembly's resources. For example, "abc" gives
    /// "/Assets/PanelResources/flags/FLG_ABC.BMP". A null value throws NullReferenceException at
    /// ToUpper.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FlagSource : ConverterMarkupExtension<FlagSource>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string flag = ((string)value);

            // The resource key is checked without the leading slash, because ResourceExists
            // lowercases its argument and compares it with the stored keys. The returned path
            // keeps the slash so it resolves from the application root.
            if(Utility.Utility.ResourceExists("Assets/PanelResources/flags/FLG_" + flag.ToUpper() + ".BMP"))
                return "/Assets/PanelResources/flags/FLG_" + flag.ToUpper() + ".BMP";

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Looks for an image in two places and returns the first match, or null if neither exists.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class ImageSource : ConverterMarkupExtension<ImageSource>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string image = ((string)value);

            
            // A compiled-in resource takes priority and is returned as an application-relative
            // path.
            if (Utility.Utility.ResourceExists("Assets/PanelResources/images/" + image.ToUpper() + ".BMP"))
                return "/Assets/PanelResources/images/" + image.ToUpper() + ".BMP";

            // Falls back to a loose file under the application's base directory and returns its
            // absolute path, so images added after build can still be shown.
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets/PanelResources/images/" + image.ToUpper() + ".BMP")))
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets/PanelResources/images/" + image.ToUpper() + ".BMP");

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Maps "bold" to the Lato Black family and "italic" to Lato Italic. Any other value, including
    /// "regular", maps to plain Lato. Each string is a font folder followed by "#" and a family
    /// name.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FontStyle : ConverterMarkupExtension<FontStyle>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string font = ((string)value);

            if (font == "bold")
                return "/Assets/Fonts/#Lato Black";

            if (font == "italic")
                return "/Assets/Fonts/#Lato Italic";

            return "/Assets/Fonts/#Lato";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// "small" gives 64 and any other value gives 87. Both are returned as boxed ints.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FontSize : ConverterMarkupExtension<FontSize>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string font = ((string)value);

            if (font == "small")
                return 64;

            return 87;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
    /// <summary>
    /// The Thickness arguments are left, top, right and bottom. The negative top and bottom values
    /// pull the row content outward, by 2 each for "small" and by 9 and 11 otherwise.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FontSizeToPadding : ConverterMarkupExtension<FontSizeToPadding>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string font = ((string)value);

            if (font == "small")
                return new Thickness(3, -2, 3, -2);

            return new Thickness(3, -9, 3, -11);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Parses the padding text as an integer and doubles it into a uniform Thickness. For example,
    /// "5" gives 10 on every side. Non-numeric text throws FormatException, and null throws
    /// ArgumentNullException.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class ImagePadding : ConverterMarkupExtension<ImagePadding>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness((int.Parse((string)value))*2);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }


    /// <summary>
    /// "small" gives 6 and any other value gives 5.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FontSizeToMax : ConverterMarkupExtension<FontSizeToMax>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string font = ((string)value);

            if (font == "small")
                return 6;

            return 5;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Accepts both the plain name and the "bg"-prefixed name of each colour, so one converter
    /// serves both foreground and background settings. "gray" is a dark 64,64,64, and any unknown
    /// name falls back to black. A new brush is created on every call.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class StringToColor : ConverterMarkupExtension<StringToColor>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string color = (string)value;

            if(color == "bggreen" || color == "green")
                return new SolidColorBrush(Color.FromRgb(0, 255,0));

            if(color == "bgred" || color == "red")
                return new SolidColorBrush(Color.FromRgb(255, 0, 0));

            if(color == "bgblue" || color == "blue")
                return new SolidColorBrush(Color.FromRgb(0, 0, 255));

            if(color == "bgyellow" || color == "yellow")
                return new SolidColorBrush(Color.FromRgb(255, 255, 0));

            if(color == "bgwhite" || color == "white")
                return new SolidColorBrush(Color.FromRgb(255, 255, 255));

            if(color == "bggray" || color == "gray")
                return new SolidColorBrush(Color.FromRgb(64, 64, 64));

            if(color == "bgblack" || color == "black")
                return new SolidColorBrush(Color.FromRgb(0, 0, 0));

            return new SolidColorBrush(Color.FromRgb(0,0,0));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// The value must be a boxed int. The formula matches BoardLayout.opacity: 100 gives 0, 30
    /// gives 0.7 and 0 gives 1. No clamping is applied, so 150 gives -0.5.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class Brigthness : ConverterMarkupExtension<Brigthness>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int bright = ((int)value);
            return 1-(bright/100d);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// True gives a green brush and false a red one. The value must be a boxed bool.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToColor : ConverterMarkupExtension<BoolToColor>
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if((bool)value)
                return new SolidColorBrush(Colors.Green);
            return new SolidColorBrush(Colors.Red);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
