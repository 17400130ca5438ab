// Stand-in for Xamarin.Forms.Internals.NameScope: names registered for an element built in code, found by FindByName.
using System.Collections.Generic;

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        void INameScope.RegisterName(string name, object scopedElement)
        {
            // A repeated name overwrites the earlier element here, whereas Xamarin.Forms throws
            // ArgumentException.
            Names[name] = scopedElement;
        }

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable is Element element && value is NameScope scope)
            {
                element.NameScope = scope.Names;
            }
        }
    }
}
