// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that loads the application
// and the renderer base classes, on a text-mode platform (TextScreen) instead of Android's views.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        /// <summary>
        /// The platform's part, before the application is created: platform services on the text
        /// screen's UI loop, the system resources, and the renderers exported by the app.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            // The activity and bundle are ignored here, whereas on Android Forms.Init uses the
            // activity as the context for its platform services.
            Device.PlatformServices = new TextPlatformServices(TextScreen.Active);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Gives an empty dictionary, so keys such as Device.Styles.TitleStyleKey find nothing
            /// here, unlike Android's provider, which supplies those styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => TextScreen.Active.Load(application);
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

    interface ITextRenderer
    {
        void SetElement(VisualElement element);

        global::Android.Views.View NativeView { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IRegisterable, ITextRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        global::Android.Views.View ITextRenderer.NativeView => Control;

        void ITextRenderer.SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    /// <summary>Device services for Xamarin.Forms on the text screen's single UI loop.</summary>
    class TextPlatformServices : IPlatformServices
    {
        readonly TextScreen _screen;

        public TextPlatformServices(TextScreen screen) => _screen = screen;

        public bool IsInvokeRequired => !_screen.IsUiThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => _screen.Post(_ => action(), null);

        /// <summary>A text screen shows no motion: animations jump to their end.</summary>
        public Ticker CreateTicker() => new StillTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Title => 24,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Always throws, whereas on Android this gives the app an isolated storage file.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the address, whereas on Android the URI is opened by an activity such as the
        /// browser.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] opens {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _screen.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication() => _screen.Quit();

        /// <summary>
        /// Gives an empty size for any view, whereas Android measures the view's native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        class StillTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }
}
