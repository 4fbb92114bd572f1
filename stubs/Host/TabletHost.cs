// Part of the stand-in for the Android host: it plays MainActivity's part (starts Xamarin.Forms and
// loads App), runs the page life as Android does, and shows the screen on the console, where it
// taps what the user names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolmeLor.Host
{
    public class TabletHost
    {
        public MainLoop Loop { get; } = new MainLoop();
        public App App { get; private set; }
        readonly List<Page> Modals = new List<Page>();
        readonly PlatformServices Platform;

        /// <summary>Starts Forms on this machine against the server at serverUrl.</summary>
        public TabletHost(string serverUrl)
        {
            Urls.Server = serverUrl.TrimEnd('/');
            Device.PlatformServices = Platform = new PlatformServices(Loop);
            Device.Info = new TabletInfo();
            Device.SetIdiom(TargetIdiom.Tablet);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<RalsaRio.INativeMethods, HostNativeMethods>();
        }

        /// <summary>
        /// Loads App, as MainActivity does when the tablet starts the app. When it was loaded before,
        /// the last run ends first as its process would: the page on top disappears and its timers stop.
        /// </summary>
        public void Start()
        {
            Loop.Invoke(() =>
            {
                Top?.SendDisappearing();
                Platform.StopTimers();
                Modals.Clear();
                App = new App();
                App.PropertyChanging += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        Top?.SendDisappearing();
                };
                App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != nameof(Application.MainPage))
                        return;
                    // As on Android, a new main page replaces the whole screen, modals included.
                    Modals.Clear();
                    Appear();
                };
                App.ModalPushing += (s, e) => Top?.SendDisappearing();
                App.ModalPushed += (s, e) =>
                {
                    Modals.Add(e.Modal);
                    Appear();
                };
                App.ModalPopped += (s, e) =>
                {
                    e.Modal.SendDisappearing();
                    Modals.Remove(e.Modal);
                    Appear();
                };
                Appear();
            });
        }

        /// <summary>The page on top of the screen.</summary>
        public Page Top => Modals.Count > 0 ? Modals[Modals.Count - 1] : App?.MainPage;

        void Appear()
        {
            Top?.SendAppearing();
            Show();
        }

        /// <summary>Prints the top page: its class, and each visible label, image and web view.</summary>
        public void Show()
        {
            var page = Top;
            if (page == null)
                return;
            Console.WriteLine("== " + page.GetType().Name + " ==");
            foreach (var e in Visible(page))
            {
                switch (e)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        Console.WriteLine("  " + label.Text);
                        break;
                    case Image image when image.Source != null:
                        Console.WriteLine("  [" + SourceName(image.Source) + "]");
                        break;
                    case WebView web when web.Source is HtmlWebViewSource html:
                        Console.WriteLine("  <web> " + html.Html);
                        break;
                    case CarouselViewControl carousel when carousel.CurrentItem != null:
                        Console.WriteLine("  <carousel " + carousel.Position + "> " + carousel.CurrentItem);
                        break;
                }
            }
        }

        static string SourceName(ImageSource source) =>
            source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri.ToString() : source.ToString();

        /// <summary>The visible elements of the top page, in the order they are drawn.</summary>
        public IEnumerable<Element> Visible(Element root)
        {
            if (root is VisualElement v && !v.IsVisible)
                yield break;
            yield return root;
            IEnumerable<Element> children = ((IElementController)root).LogicalChildren;
            if (root is ListView list)
            {
                var header = list.HeaderElement as Element;
                children = (header != null ? new[] { header } : new Element[0])
                    .Concat(((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Element>());
            }
            else if (root is ViewCell cell)
                children = new Element[] { cell.View };
            foreach (var child in children.Where(c => c != null).ToList())
                foreach (var e in Visible(child))
                    yield return e;
        }

        /// <summary>
        /// Taps the visible element whose x:Name, text or image file is what, through its tap
        /// gesture as a finger would, or selects the list row that shows it. Returns false when no
        /// such element is on the screen.
        /// </summary>
        public bool Tap(string what)
        {
            var page = Top;
            var visible = Visible(page).ToList();
            var named = visible.Where(e => NameScope.GetNameScope(e) != null)
                .Select(e => e.FindByName(what) as Element).Where(e => e != null && visible.Contains(e));
            var target = named.LastOrDefault() ?? visible.LastOrDefault(e =>
                (e is Label label && label.Text == what) ||
                (e is Image image && image.Source != null && SourceName(image.Source) == what));
            if (target == null)
                return false;

            for (var e = target; e != null; e = e.Parent)
            {
                if (e is ViewCell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell), cell);
                    return true;
                }
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    SendTapped.Invoke(tap, new object[] { view });
                    return true;
                }
            }
            return false;
        }

        static readonly MethodInfo SendTapped =
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
}
