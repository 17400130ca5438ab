// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity, ExportRenderer and the Entry/Label renderers over the native control stand-ins.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }
        public Type Target { get; }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        /// <summary>
        /// Flags are ignored in this stub; Xamarin.Forms records them to switch on experimental
        /// features.
        /// </summary>
        public static void SetFlags(params string[] flags)
        {
        }

        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            Platform.Android.Platform.RegisterRenderers();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from Activity here, whereas the real FormsAppCompatActivity derives from
    /// AppCompatActivity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Only sets Application.Current and creates renderers; unlike Xamarin.Forms, no native
        /// view is put on the activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            Platform.Attach(application);
        }

        public override void OnBackPressed()
        {
            if (Application.Current?.SendBackButtonPressed() == true)
            {
                return;
            }
            base.OnBackPressed();
        }
    }

    /// <summary>Creates a renderer for each element of the app whose type has an [assembly: ExportRenderer], when it joins the tree.</summary>
    public static class Platform
    {
        static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        internal static void RegisterRenderers()
        {
            foreach (var export in global::Android.App.Application.AppAssemblies().SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()))
            {
                registered[export.Handler] = export.Target;
            }
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        internal static void Attach(Application application)
        {
            application.DescendantAdded += (sender, e) => Render(e.Element);
            Render(application);
        }

        static void Render(Element element)
        {
            // Only an element whose exact type was exported gets a renderer here; Xamarin.Forms
            // also matches exported base types and falls back to its built-in renderers for every
            // other element.
            if (element is VisualElement visual && GetRenderer(visual) == null && registered.TryGetValue(element.GetType(), out var type))
            {
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
                renderers.Add(visual, renderer);
                renderer.SetElement(visual);
            }
            foreach (var child in element.LogicalChildren.Where(c => c != null).ToList())
            {
                Render(child);
            }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : IVisualElementRenderer where TElement : VisualElement
    {
        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        protected global::Android.Content.Context Context => Forms.Context;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    /// <summary>
    /// The native control must be a TextView in this stub; Xamarin.Forms allows any Android View.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : TextView
    {
        public TNativeView Control { get; private set; }

        /// <summary>
        /// Only stores the control; Xamarin.Forms also adds it to the renderer's native view.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    /// <summary>Entry over an EditText: the element's text goes to the control, the control's text changes come back.</summary>
    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                SetNativeControl(new EditText(Context));
                Control.AfterTextChanged += (sender, args) =>
                {
                    if ((Element.Text ?? "") != Control.Text)
                    {
                        Element.Text = Control.Text;
                    }
                };
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control.Text != (Element.Text ?? ""))
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>Label over a TextView that shows the element's text.</summary>
    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new TextView(Context));
                }
                Control.Text = Element.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
        }
    }
}
