// Stand-in for Xamarin.Forms value types (Color, Thickness, LayoutOptions, GridLength, Rectangle, Keyboard, ImageSource, enums) and their string conversions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public struct Color
    {
        readonly bool isSet;
        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; isSet = true; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => !isSet;
        /// <summary>
        /// For default(Color), IsDefault is true but R, G, B and A are all 0. In Xamarin.Forms,
        /// Color.Default has components of -1.
        /// </summary>
        public static Color Default => default(Color);
        public static Color Accent => FromRgb(0x33, 0xB5, 0xE5);
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color Silver = FromRgb(192, 192, 192);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Orange = FromRgb(255, 165, 0);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        /// <summary>
        /// Xamarin.Forms returns Color.Default when the digit count is not 3, 4, 6 or 8. This stub
        /// reads any length as one hex number: 7 digits take alpha from the top digit, "#FF" gives
        /// alpha 0 with blue 255, and empty or non-hex text throws FormatException.
        /// </summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
                v |= 0xFF000000;
            return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24) & 255);
        }

        public string ToHex() => IsDefault ? "" : string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)Math.Round(A * 255), (int)Math.Round(R * 255), (int)Math.Round(G * 255), (int)Math.Round(B * 255));

        /// <summary>
        /// Gives the #AARRGGBB form, or an empty string for a default color. Xamarin.Forms prints a
        /// "[Color: A=..., R=..., G=..., B=..., ...]" description instead.
        /// </summary>
        public override string ToString() => ToHex();

        public static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
                return FromHex(s);
            var f = typeof(Color).GetField(s.Replace("Color.", ""), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null)
                return (Color)f.GetValue(null);
            var p = typeof(Color).GetProperty(s.Replace("Color.", ""), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (p != null)
                return (Color)p.GetValue(null);
            throw new FormatException("Cannot convert \"" + s + "\" into Color");
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        public static Thickness Parse(string s)
        {
            var v = s.Split(',').Select(x => double.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
        }

        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        public static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase))
                return Auto;
            if (s.EndsWith("*"))
                return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public static Rectangle Parse(string s)
        {
            var v = s.Split(',').Select(x => x.Trim().Equals("autosize", StringComparison.OrdinalIgnoreCase) ? -1 : double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return v.Length == 2 ? new Rectangle(v[0], v[1], -1, -1) : new Rectangle(v[0], v[1], v[2], v[3]);
        }
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }
    public enum ListViewSelectionMode { None, Single }
    public enum SelectionMode { None, Single, Multiple }
    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = -1 }
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }

    public struct Font
    {
        public double FontSize { get; private set; }
        public NamedSize NamedSize { get; private set; }
        public FontAttributes FontAttributes { get; private set; }
        public string FontFamily { get; private set; }

        // "Bold, 14" / "Large" / "Italic"
        public static Font Parse(string s)
        {
            var f = new Font { FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
            foreach (var part in s.Split(',').Select(x => x.Trim()))
            {
                if (double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                    f.FontSize = d;
                else if (Enum.TryParse(part, true, out NamedSize n))
                    f.FontSize = Device.GetNamedSize(n, typeof(Label));
                else if (Enum.TryParse(part, true, out FontAttributes a))
                    f.FontAttributes |= a;
                else
                    f.FontFamily = part;
            }
            return f;
        }
    }

    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Parse(string s) => (Keyboard)typeof(Keyboard).GetProperty(s.Trim().Replace("Keyboard.", ""), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
        public override string ToString() => name;
    }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = t => Task.FromResult(stream()) };
        public static implicit operator ImageSource(string source) => source == null ? null : Parse(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);

        /// <summary>
        /// Only absolute Uris whose scheme starts with "http" become a UriImageSource here. The
        /// Xamarin.Forms converter takes any absolute Uri whose scheme is not "file", so an ftp
        /// address is treated as a file name in this stub but as a Uri there.
        /// </summary>
        public static ImageSource Parse(string s) => Uri.TryCreate(s, UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? FromUri(u) : FromFile(s);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public static implicit operator string(FileImageSource file) => file?.File;
        /// <summary>
        /// Gives the bare file name. Xamarin.Forms prefixes it with "File: ".
        /// </summary>
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        /// <summary>
        /// Gives the bare Uri text. Xamarin.Forms prefixes it with "Uri: ".
        /// </summary>
        public override string ToString() => Uri?.ToString();
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "(stream)";
    }

    // String and number conversions used by SetValue, bindings and the XAML loader.
    public static class TypeConversion
    {
        public static object To(object value, Type type)
        {
            if (value == null || type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;
            var nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
                type = nullable;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value is IFormattable fm ? fm.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
            if (value is string s)
                return FromString(s, type);
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (type == typeof(Thickness) && value is IConvertible)
                return new Thickness(System.Convert.ToDouble(value));
            if (type == typeof(ImageSource) && value is Uri uri)
                return ImageSource.FromUri(uri);
            var op = type.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null)
                return op.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value;
        }

        public static object FromString(string s, Type type)
        {
            var inv = CultureInfo.InvariantCulture;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return s;
            if (type.IsEnum) return Enum.Parse(type, s.Trim().Replace(type.Name + ".", "").Replace("|", ","), true);
            if (type == typeof(Color)) return Color.Parse(s);
            if (type == typeof(Thickness)) return Thickness.Parse(s);
            if (type == typeof(LayoutOptions)) return typeof(LayoutOptions).GetField(s.Trim().Replace("LayoutOptions.", "")).GetValue(null);
            if (type == typeof(GridLength)) return GridLength.Parse(s);
            if (type == typeof(Rectangle)) return Rectangle.Parse(s);
            if (type == typeof(Keyboard)) return Keyboard.Parse(s);
            if (type == typeof(Font)) return Font.Parse(s);
            if (typeof(ImageSource).IsAssignableFrom(type)) return ImageSource.Parse(s);
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (type == typeof(DateTime)) return DateTime.Parse(s, inv);
            if (type == typeof(Type)) return Xaml.XamlLoader.ResolveTypeName(s, null);
            if (type == typeof(ColumnDefinitionCollection)) return new ColumnDefinitionCollection(s.Split(',').Select(x => new ColumnDefinition { Width = GridLength.Parse(x) }));
            if (type == typeof(RowDefinitionCollection)) return new RowDefinitionCollection(s.Split(',').Select(x => new RowDefinition { Height = GridLength.Parse(x) }));
            if (type == typeof(double) && Enum.TryParse(s.Trim(), out NamedSize n) && !double.TryParse(s, NumberStyles.Float, inv, out _))
                return Device.GetNamedSize(n, typeof(Label));
            if (type == typeof(bool)) return bool.Parse(s.Trim());
            if (typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(s.Trim(), type, inv);
            if (type.IsAssignableFrom(typeof(List<string>))) return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { s });
            var ctor = type.GetConstructor(new[] { typeof(string) });
            if (ctor != null) return ctor.Invoke(new object[] { s });
            throw new FormatException("Cannot convert \"" + s + "\" into " + type);
        }
    }
}
