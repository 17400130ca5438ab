// Resource ids of the head's resources (the class Xamarin.Android generates from Resources/).
namespace SellaLor.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int logo = 0x7f020000;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }

        public partial class Mipmap
        {
            public const int icon = 0x7f040000;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f050000;
            public const int Theme_Splash = 0x7f050001;
        }
    }
}
