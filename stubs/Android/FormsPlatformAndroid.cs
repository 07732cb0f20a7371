// Stands in for Xamarin.Forms.Platform.Android: Forms.Init, ExportRenderer, the activity base and the renderer bases.
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            AndroidHost.Init();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => AndroidHost.Load(application);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(global::Android.Content.Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => this;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= ElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public void Dispose()
        {
            if (Element != null)
                Element.PropertyChanged -= ElementPropertyChanged;
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context) : base(context) { }

        public TNativeView Control { get; private set; }
        /// <summary>
        /// This only stores the control, while the real SetNativeControl also adds it to the
        /// renderer's view hierarchy.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(global::Android.Content.Context context) : base(context) { }
        public WebViewRenderer() : base(Forms.Context) { }

        /// <summary>
        /// This creates the WebView but, unlike the real renderer, doesn't load the element's
        /// Source or attach a WebViewClient.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Webkit.WebView(Context));
        }
    }
}
