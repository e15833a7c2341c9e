// Stand-in for Xamarin.Forms' Android activity and navigation renderer (Xamarin.Forms.Platform.Android):
// LoadApplication shows the app headless; the screen sends Appearing/Disappearing as the visible pages change
// (main page, modal stack, current page of navigation and tabbed pages), like the Android platform does.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Screen.Refresh(); };
            application.ModalPushed += (s, e) => Screen.Refresh();
            application.ModalPopped += (s, e) => Screen.Refresh();
            Screen.Refresh();
            application.SendStart();
        }
    }

    static class Screen
    {
        static List<Page> shown = new List<Page>();
        static readonly ConditionalWeakTable<Page, object> watched = new ConditionalWeakTable<Page, object>();

        // The visible pages, outermost first: the top modal page (or the main page) down its current pages.
        public static void Refresh()
        {
            if (!MainThread.IsCurrent) { MainThread.Post(Refresh); return; }
            var root = Application.Current?.MainPage;
            var chain = new List<Page>();
            for (var page = root?.Navigation.ModalStack.LastOrDefault() ?? root; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            foreach (var page in shown.Except(chain).Reverse())
                page.SendDisappearing();
            foreach (var page in chain.Except(shown))
            {
                Watch(page);
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            shown = chain;
        }

        static void Watch(Page page)
        {
            if (watched.TryGetValue(page, out _)) return;
            if (page is IPageContainer<Page>)
                page.PropertyChanged += (s, e) => { if (e.PropertyName == "CurrentPage") Refresh(); };
            var renderer = page is NavigationPage ? Registrar.Registered.GetHandlerForObject<NavigationRenderer>(page) ?? new NavigationRenderer() : null;
            renderer?.SetElement((NavigationPage)page);
            watched.Add(page, renderer);
        }
    }

    public class NavigationRenderer : IRegisterable
    {
        public NavigationPage Element { get; private set; }

        internal void SetElement(NavigationPage page)
        {
            Element = page;
            ((INavigationPageController)page).PushRequested += (s, e) => e.Task = OnPushAsync(e.Page, e.Animated);
            ((INavigationPageController)page).PopRequested += (s, e) => e.Task = OnPopViewAsync(e.Page, e.Animated);
        }

        // Nothing is drawn, so a transition ends at once, animated or not; the screen follows CurrentPage.
        protected virtual Task<bool> OnPushAsync(Page page, bool animated) => Task.FromResult(true);

        protected virtual Task<bool> OnPopViewAsync(Page page, bool animated) => Task.FromResult(true);
    }
}
