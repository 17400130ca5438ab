// Stand-in for Xamarin.Forms BindableObject, BindableProperty and bindings: property store, change notification, BindingContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        static readonly ConcurrentDictionary<(Type, string), BindableProperty> named = new ConcurrentDictionary<(Type, string), BindableProperty>();

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; internal set; }
        public BindingMode DefaultBindingMode { get; private set; }
        public bool IsAttached { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;
        internal ValidateValueDelegate Validate;
        internal CreateDefaultValueDelegate DefaultCreator;
        internal bool IsAuto, HasFallback;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            var p = new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode, Changed = propertyChanged, Changing = propertyChanging,
                Coerce = coerceValue, Validate = validateValue, DefaultCreator = defaultValueCreator };
            named.TryAdd((declaringType, propertyName), p);
            return p;
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var p = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
            p.IsAttached = true;
            return p;
        }

        // The property called `name` on `type`: its public static `nameProperty` field, or one made for the CLR property on first use.
        public static BindableProperty Find(Type type, string name)
        {
            var f = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (f != null && f.GetValue(null) is BindableProperty bp)
                return bp;
            var clr = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (clr == null)
                return null;
            return named.GetOrAdd((clr.DeclaringType, name), k => new BindableProperty { PropertyName = name, ReturnType = clr.PropertyType, DeclaringType = clr.DeclaringType,
                DefaultValue = clr.PropertyType.IsValueType ? Activator.CreateInstance(clr.PropertyType) : null, DefaultBindingMode = BindingMode.OneWay, IsAuto = true });
        }

        internal object CreateDefault(BindableObject target) => DefaultCreator != null ? DefaultCreator(target) : DefaultValue;

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        static readonly ConcurrentDictionary<(Type, string), BindableProperty> byName = new ConcurrentDictionary<(Type, string), BindableProperty>();
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        internal readonly Dictionary<BindableProperty, string> DynamicResources = new Dictionary<BindableProperty, string>();
        object bindingContext;
        bool contextSetHere;
        BindingExpression applying;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject));

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => bindingContext;
            set { contextSetHere = value != null; SetContext(value); }
        }

        void SetContext(object value)
        {
            if (ReferenceEquals(bindingContext, value))
                return;
            bindingContext = value;
            foreach (var b in bindings.Values.ToList())
                b.Apply();
            OnBindingContextChanged();
            OnPropertyChanged(nameof(BindingContext));
        }

        // The parent's context; a binding on BindingContext itself reads from it (as Forms), not from the context it sets.
        internal object InheritedContext { get; private set; }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null)
                return;
            bindable.InheritedContext = value;
            if (bindable.bindings.TryGetValue(BindingContextProperty, out var b))
                b.Apply();
            else if (!bindable.contextSetHere)
                bindable.SetContext(value);
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


        // Compact CLR accessors for properties that need no public XProperty field.
        protected T Get<T>(T fallback = default, [CallerMemberName] string name = null)
        {
            var p = Prop(name);
            if (p.IsAuto && !p.HasFallback)
            {
                p.DefaultValue = fallback;
                p.HasFallback = true;
            }
            return (T)GetValue(p);
        }

        protected void Set<T>(T value, [CallerMemberName] string name = null) => SetValue(Prop(name), value);

        BindableProperty Prop(string name) => byName.GetOrAdd((GetType(), name), k => BindableProperty.Find(k.Item1, k.Item2));

        public object GetValue(BindableProperty property)
        {
            if (property == BindingContextProperty)
                return BindingContext;
            if (values.TryGetValue(property, out var v))
                return v;
            // A created default is stored, so DefaultCreator runs once per object and IsSet then
            // returns true; Forms also keeps the created value, but IsSet still reports false for
            // it.
            if (property.DefaultCreator != null)
                return values[property] = property.DefaultCreator(this);
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => values.ContainsKey(property);

        public void SetValue(BindableProperty property, object value)
        {
            if (property == BindingContextProperty)
            {
                if (applying != null && bindings.TryGetValue(property, out var own) && own == applying)
                    SetContext(value);
                else
                    BindingContext = value;
                return;
            }
            // validateValue is never called, so a value it would reject is stored anyway; Forms
            // throws ArgumentException for such a value.
            value = TypeConversion.To(value, property.ReturnType);
            if (property.Coerce != null)
                value = property.Coerce(this, value);
            var old = GetValue(property);
            values[property] = value;
            if (Equals(old, value))
                return;
            // propertyChanging runs after the new value is stored, so GetValue inside it already
            // returns the new value, and no PropertyChanging event is raised; Forms calls it
            // before storing the value and raises PropertyChanging.
            property.Changing?.Invoke(this, old, value);
            property.Changed?.Invoke(this, old, value);
            OnPropertyChanged(property.PropertyName);
            if (bindings.TryGetValue(property, out var b) && b != applying)
                b.ToSource(value);
        }


        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            RemoveBinding(targetProperty);
            // Any BindingBase other than Binding throws InvalidCastException here, unlike Forms,
            // which also accepts TemplateBinding and its other binding kinds.
            var e = new BindingExpression(this, targetProperty, (Binding)binding);
            bindings[targetProperty] = e;
            e.Apply();
        }

        void RemoveBinding(BindableProperty property)
        {
            if (bindings.TryGetValue(property, out var old))
            {
                old.Detach();
                bindings.Remove(property);
            }
        }

        internal void SetFromBinding(BindingExpression source, BindableProperty property, object value)
        {
            applying = source;
            try { SetValue(property, value); }
            finally { applying = null; }
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            if (DynamicResources.Count == 0)
                ResourceLookup.Track(this);
            DynamicResources[property] = key;
            ApplyDynamicResources();
        }

        internal void ApplyDynamicResources(string onlyKey = null)
        {
            foreach (var kv in DynamicResources.ToList())
                if ((onlyKey == null || onlyKey == kv.Value) && ResourceLookup.TryFind(this as Element, kv.Value, out var v))
                    SetValue(kv.Key, v);
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    // One applied binding: follows the path's INotifyPropertyChanged objects and writes back for two-way modes.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> watched = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
        }

        BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        string[] Parts => string.IsNullOrWhiteSpace(binding.Path) || binding.Path.Trim() == "." ? new string[0] : binding.Path.Split('.').Select(s => s.Trim()).ToArray();

        object Source => binding.Source ?? (property == BindableObject.BindingContextProperty ? target.InheritedContext : target.BindingContext);

        public void Detach()
        {
            foreach (var (o, h) in watched)
                o.PropertyChanged -= h;
            watched.Clear();
        }

        public void Apply()
        {
            Detach();
            object cur = Source;
            var parts = Parts;
            bool ok = parts.Length == 0 || cur != null || binding.Source != null;
            for (int i = 0; i < parts.Length && ok; i++)
            {
                if (cur is INotifyPropertyChanged npc && Mode != BindingMode.OneTime)
                {
                    string name = PathName(parts[i]);
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName == "Item[]")
                            Device.BeginInvokeOnMainThreadIfNeeded(Apply);
                    };
                    npc.PropertyChanged += h;
                    watched.Add((npc, h));
                }
                ok = TryRead(cur, parts[i], out cur);
            }
            if (Mode == BindingMode.OneWayToSource)
            {
                ToSource(target.GetValue(property));
                return;
            }
            // As Forms: a path that can't be resolved gives the property's default value (no converter); a value that
            // can't be converted to the property's type (null for a value type) leaves the property as it is.
            object value = property.DefaultValue;
            if (ok)
            {
                value = cur;
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (binding.StringFormat != null && value != null)
                    value = string.Format(CultureInfo.CurrentCulture, binding.StringFormat, value);
            }
            var type = property.ReturnType;
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                return;
            try { value = TypeConversion.To(value, type); }
            catch (Exception) { return; }
            var under = Nullable.GetUnderlyingType(type) ?? type;
            if (value != null && under.IsValueType && !under.IsInstanceOfType(value))
                return;
            target.SetFromBinding(this, property, value);
        }

        public void ToSource(object value)
        {
            if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource)
                return;
            var parts = Parts;
            if (parts.Length == 0)
                return;
            object cur = Source;
            for (int i = 0; i < parts.Length - 1 && cur != null; i++)
                TryRead(cur, parts[i], out cur);
            if (cur == null)
                return;
            var prop = cur.GetType().GetProperty(PathName(parts[parts.Length - 1]));
            if (prop == null || !prop.CanWrite)
                return;
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, prop.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            try { prop.SetValue(cur, TypeConversion.To(value, prop.PropertyType)); }
            catch (Exception) { }
        }

        static string PathName(string part) => part.Contains('[') ? part.Substring(0, part.IndexOf('[')) : part;

        static bool TryRead(object obj, string part, out object value)
        {
            value = null;
            if (obj == null)
                return false;
            string name = PathName(part);
            if (name.Length > 0)
            {
                var p = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (p == null || p.GetIndexParameters().Length > 0)
                {
                    var f = obj.GetType().GetField(name);
                    if (f == null)
                        return false;
                    obj = f.GetValue(obj);
                }
                else
                    obj = p.GetValue(obj);
            }
            int open = part.IndexOf('[');
            if (open >= 0)
            {
                string key = part.Substring(open + 1, part.IndexOf(']') - open - 1);
                if (obj == null)
                    return false;
                var indexer = obj.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                if (indexer == null)
                    return false;
                var kt = indexer.GetIndexParameters()[0].ParameterType;
                obj = indexer.GetValue(obj, new[] { TypeConversion.To(key, kt) });
            }
            value = obj;
            return true;
        }
    }
}
