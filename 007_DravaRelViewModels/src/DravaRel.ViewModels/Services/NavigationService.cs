/*
 * Implements INavigationService on Xamarin.Forms: pages are registered by name in a static table,
 * resolved from the container with view models attached, then shown as the application's MainPage,
 * pushed onto a NavigationPage or pushed modally. A name is a '/'-separated path, and a leading
 * '/' or a missing MainPage replaces the whole page tree. Around each change it raises
 * IInitialize, IInitializeAsync, INavigatedAware and IDestructible on pages and their binding
 * contexts, each object once per call. Static hooks raise the same callbacks for modal pops, sleep
 * and resume reported from outside, and wordtGepopt stops them repeating pops this service makes
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravaRel.Utils.Logging;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace DravaRel.ViewModels.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Shared by every instance and guarded by lock(Paginas); registering a name again replaces
        /// the earlier entry, and a null view model type means the naming convention is used.
        /// </summary>
        private static readonly Dictionary<string, (Type page, Type viewModel)> Paginas =
            new Dictionary<string, (Type page, Type viewModel)>();

        /// <summary>
        /// Caches the convention lookup per page type, null results included, so each page type
        /// scans the assembly only once.
        /// </summary>
        private static readonly Dictionary<Type, Type> ViewModelTypes = new Dictionary<Type, Type>();

        /// <summary>
        /// Holds the modal this service is popping while it pops it, so OnModalPopping and
        /// OnModalPopped ignore that page; being static, it is shared by every instance.
        /// </summary>
        private static Page wordtGepopt;

        private readonly IContainerProvider container;
        private readonly ILogger logger;

        // De pagina van het viewmodel dat deze service gebruikt: daarvandaan wordt genavigeerd (zoals in Prism).
        private Page pagina;

        /// <summary>
        /// Each construction points the default view model factory at this container; logger may be
        /// null, and every use of it is null-conditional.
        /// </summary>
        public NavigationService(IContainerProvider container, ILogger logger)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
            this.logger = logger;
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => container.Resolve(type));
        }

        public static void RegisterPage(string viewName, Type pageType, Type viewModelType = null)
        {
            if (string.IsNullOrEmpty(viewName)) throw new ArgumentNullException(nameof(viewName));
            if (pageType == null || !typeof(Page).IsAssignableFrom(pageType))
                throw new ArgumentException($"{pageType} is geen {nameof(Page)}", nameof(pageType));

            lock (Paginas)
            {
                Paginas[viewName] = (pageType, viewModelType);
            }
        }

        public static void RegisterPage<TPage>(string viewName = null) where TPage : Page =>
            RegisterPage(viewName ?? typeof(TPage).Name, typeof(TPage));

        /// <summary>
        /// Never throws: every failure, an unknown page name included, is logged and returned as an
        /// unsuccessful Resultaat carrying the exception.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null,
            bool? useModalNavigation = null, bool animated = true, bool fromOutside = false)
        {
            parameters = parameters ?? new NavigationParameters();

            try
            {
                // Empty segments are dropped, so '/A//B/' becomes A and B; whether the path is
                // absolute is read from name itself below.
                var segmenten = (name ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (segmenten.Length == 0) throw new ArgumentException("Geen pagina opgegeven", nameof(name));

                Log("Navigeer", name, fromOutside);

                // 'A/B' builds A now and leaves B in rest for the recursive call below.
                var (nieuw, rest) = await MaakPagina(segmenten);
                // Initialization reaches every page in the new tree, hidden ones too, before
                // anything is shown; InitializeAsync calls are awaited one at a time.
                Roep<IInitialize>(Alle(nieuw), p => p.Initialize(parameters));
                foreach (var initializeAsync in Doelen<IInitializeAsync>(Alle(nieuw)))
                {
                    await initializeAsync.InitializeAsync(parameters);
                }

                var app = Application.Current ?? throw new InvalidOperationException("Er is geen Application");
                // Captured before the change, so the pages that were showing receive
                // OnNavigatedFrom afterwards.
                var vorige = app.MainPage == null ? new List<Page>() : Zichtbaar(Bovenste(app.MainPage)).ToList();

                if (name.StartsWith("/") || app.MainPage == null)
                {
                    var oud = app.MainPage == null
                        ? new List<Page>()
                        : new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack).ToList();

                    if (app.MainPage != null)
                    {
                        // Pops modals top first without animation, marking each in wordtGepopt so
                        // the static hooks stay silent and this method alone raises the callbacks.
                        while (app.MainPage.Navigation.ModalStack.Count > 0)
                        {
                            wordtGepopt = app.MainPage.Navigation.ModalStack.Last();
                            try { await app.MainPage.Navigation.PopModalAsync(false); }
                            finally { wordtGepopt = null; }
                        }
                    }

                    // The new page is in place before OnNavigatedFrom, OnNavigatedTo and finally
                    // Destroy on the old tree run.
                    app.MainPage = nieuw;
                    Roep<INavigatedAware>(vorige, p => p.OnNavigatedFrom(parameters));
                    Roep<INavigatedAware>(Zichtbaar(nieuw), p => p.OnNavigatedTo(parameters));
                    Roep<IDestructible>(oud.SelectMany(Alle), p => p.Destroy());
                }
                else
                {
                    // Prefers the NavigationPage holding this service's own page, set in
                    // MaakEnkel; otherwise the deepest NavigationPage in the visible chain.
                    var navigatiePagina = pagina?.Parent as NavigationPage ?? vorige.OfType<NavigationPage>().LastOrDefault();
                    // Rebuilding vorige from that NavigationPage sends OnNavigatedFrom to the
                    // pages the push will cover.
                    if (navigatiePagina != null && !vorige.Contains(navigatiePagina))
                    {
                        vorige = Zichtbaar(navigatiePagina).ToList(); // b.v. een tab die niet zichtbaar is
                    }

                    // Without a NavigationPage the push is modal even when useModalNavigation is
                    // false.
                    if (useModalNavigation == true || navigatiePagina == null)
                        await app.MainPage.Navigation.PushModalAsync(nieuw, animated);
                    else
                        await navigatiePagina.PushAsync(nieuw, animated);

                    Roep<INavigatedAware>(vorige, p => p.OnNavigatedFrom(parameters));
                    Roep<INavigatedAware>(Zichtbaar(nieuw), p => p.OnNavigatedTo(parameters));
                }

                // Each remaining segment goes through a recursive relative call with
                // useModalNavigation false, so 'A/B/C' shows A, then pushes B, then C; that call's
                // result is returned.
                if (rest.Any())
                {
                    return await NavigateAsync(string.Join("/", rest), parameters, false, animated, fromOutside);
                }

                return new Resultaat(true);
            }
            catch (Exception ex)
            {
                logger?.TrackError(ex);

                return new Resultaat(false, ex);
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null,
            bool? useModalNavigation = null, bool animated = true, bool fromOutside = false)
        {
            parameters = parameters ?? new NavigationParameters();

            try
            {
                var main = Application.Current?.MainPage ??
                           throw new InvalidOperationException("Er is geen pagina om van terug te gaan");

                Log("Terug", GetNavigationUriPath(), fromOutside);

                var bovenste = Bovenste(main);
                // Searches only the visible chain of the top modal, or of MainPage when none is
                // open, for the deepest NavigationPage with more than its root.
                var navigatiePagina = Zichtbaar(bovenste).OfType<NavigationPage>()
                    .LastOrDefault(n => n.Navigation.NavigationStack.Count > 1);
                var modaal = useModalNavigation ?? navigatiePagina == null;

                Page weg;
                // E.g. useModalNavigation true with a modal open pops the modal even when a
                // NavigationPage could pop, and false with no poppable NavigationPage still pops a
                // modal.
                if ((!modaal || main.Navigation.ModalStack.Count == 0) && navigatiePagina != null)
                {
                    weg = await navigatiePagina.PopAsync(animated);
                }
                else if (main.Navigation.ModalStack.Count > 0)
                {
                    wordtGepopt = bovenste;
                    try { weg = await main.Navigation.PopModalAsync(animated); }
                    finally { wordtGepopt = null; }
                }
                else
                {
                    throw new InvalidOperationException("Er is geen pagina om naar terug te gaan");
                }

                // A null popped page is reported as failure without an exception and without
                // callbacks.
                if (weg == null) return new Resultaat(false);

                // The popped page's visible chain is told it was left, the new top that it was
                // reached, then the whole popped tree is destroyed.
                Roep<INavigatedAware>(Zichtbaar(weg), p => p.OnNavigatedFrom(parameters));
                Roep<INavigatedAware>(Zichtbaar(Bovenste(main)), p => p.OnNavigatedTo(parameters));
                Roep<IDestructible>(Alle(weg), p => p.Destroy());

                return new Resultaat(true);
            }
            catch (Exception ex)
            {
                logger?.TrackError(ex);

                return new Resultaat(false, ex);
            }
        }

        /// <summary>
        /// Builds a path from MainPage and each modal in order, e.g. '/NavigationPage/A/B' for a
        /// NavigationPage holding A and B, preferring registered names; '/' when there is no
        /// MainPage.
        /// </summary>
        public string GetNavigationUriPath()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return "/";

            return "/" + string.Join("/", new[] { main }.Concat(main.Navigation.ModalStack).SelectMany(Pad));
        }

        public void DeviceOpenUri(Uri uri) => Device.OpenUri(uri);

        /// <summary>
        /// Raises OnNavigatedFrom with fresh empty parameters for a modal popped from outside.
        /// </summary>
        public static void OnModalPopping(Page modal, Page mainPage)
        {
            if (modal == null || ReferenceEquals(modal, wordtGepopt)) return;

            Roep<INavigatedAware>(Zichtbaar(modal), p => p.OnNavigatedFrom(new NavigationParameters()));
        }

        /// <summary>
        /// After an outside pop the new top of MainPage receives OnNavigatedTo and the popped
        /// modal's whole tree is destroyed, as GoBackAsync does for its own pops.
        /// </summary>
        public static void OnModalPopped(Page modal)
        {
            if (modal == null || ReferenceEquals(modal, wordtGepopt)) return;

            var main = Application.Current?.MainPage;
            if (main != null)
            {
                Roep<INavigatedAware>(Zichtbaar(Bovenste(main)), p => p.OnNavigatedTo(new NavigationParameters()));
            }
            Roep<IDestructible>(Alle(modal), p => p.Destroy());
        }

        /// <summary>
        /// Only the visible chain under the top modal of page, or under page itself, gets the
        /// callback.
        /// </summary>
        public static void OnSleep(Page page) =>
            Roep<IApplicationLifecycleAware>(Zichtbaar(Bovenste(page)), p => p.OnSleep());

        public static void OnResume(Page page) =>
            Roep<IApplicationLifecycleAware>(Zichtbaar(Bovenste(page)), p => p.OnResume());

        /// <summary>
        /// A NavigationPage first segment takes the second as its root and pushes the rest without
        /// animation, leaving no rest: ['NavigationPage','A','B'] gives a stack of A, B. Any other
        /// or lone first segment yields one page plus the remaining segments.
        /// </summary>
        private async Task<(Page pagina, IEnumerable<string> rest)> MaakPagina(IReadOnlyList<string> segmenten)
        {
            var (type, viewModelType) = Zoek(segmenten[0]);

            if (!typeof(NavigationPage).IsAssignableFrom(type) || segmenten.Count == 1)
            {
                return (MaakEnkel(type, viewModelType), segmenten.Skip(1));
            }

            var root = MaakEnkel(segmenten[1]);
            NavigationPage navigatiePagina;
            // With a Page constructor the NavigationPage is created by Activator around the root,
            // otherwise resolved and the root pushed; neither path gives the NavigationPage itself
            // a view model.
            if (type.GetConstructor(new[] { typeof(Page) }) != null)
            {
                navigatiePagina = (NavigationPage) Activator.CreateInstance(type, root);
            }
            else
            {
                navigatiePagina = (NavigationPage) container.Resolve(type);
                await navigatiePagina.PushAsync(root, false);
            }

            foreach (var segment in segmenten.Skip(2))
            {
                await navigatiePagina.PushAsync(MaakEnkel(segment), false);
            }

            return (navigatiePagina, Enumerable.Empty<string>());
        }

        private Page MaakEnkel(string segment)
        {
            var (type, viewModelType) = Zoek(segment);

            return MaakEnkel(type, viewModelType);
        }

        /// <summary>
        /// Handles children before their parents, the reverse of Alle: Xamarin.Forms passes a
        /// parent's BindingContext down to children without their own, so setting the parent first
        /// would leave children with the parent's view model. The registered view model type
        /// applies only to the root page.
        /// </summary>
        private Page MaakEnkel(Type type, Type viewModelType)
        {
            var pagina = (Page) container.Resolve(type);

            foreach (var p in Alle(pagina).Reverse())
            {
                var vmType = ReferenceEquals(p, pagina) && viewModelType != null
                    ? viewModelType
                    : ViewModelType(p.GetType());

                if (p.BindingContext == null && vmType != null)
                {
                    p.BindingContext = container.Resolve(vmType);

                    // That service instance records the page, so its later relative navigation
                    // starts from the page's NavigationPage.
                    if (p.BindingContext is SimpleViewModelBase viewModel && viewModel.Services?.UI?.NavigationService is NavigationService eigen)
                    {
                        eigen.pagina = p;
                    }
                }
            }

            return pagina;
        }

        /// <summary>
        /// Registered names win; the bare name NavigationPage works unregistered, and anything else
        /// throws KeyNotFoundException, returned by NavigateAsync as a failed result.
        /// </summary>
        private static (Type page, Type viewModel) Zoek(string segment)
        {
            lock (Paginas)
            {
                if (Paginas.TryGetValue(segment, out var registratie)) return registratie;
            }

            if (segment == nameof(NavigationPage)) return (typeof(NavigationPage), null);

            throw new KeyNotFoundException($"Er is geen pagina geregistreerd met de naam '{segment}'");
        }

        /// <summary>
        /// Maps a type named BijlagenPage to a non-abstract ViewModelBase subclass named
        /// BijlagenViewModel in ViewModelBase's assembly, preferring ViewModelBase's own namespace
        /// when names clash; names not ending in 'Page' give null.
        /// </summary>
        private static Type ViewModelType(Type pageType)
        {
            lock (ViewModelTypes)
            {
                if (ViewModelTypes.TryGetValue(pageType, out var bekend)) return bekend;

                var naam = pageType.Name.EndsWith("Page")
                    ? pageType.Name.Substring(0, pageType.Name.Length - "Page".Length) + "ViewModel"
                    : null;
                var vmType = naam == null
                    ? null
                    : typeof(ViewModelBase).Assembly.GetTypes()
                        .Where(t => t.Name == naam && !t.IsAbstract && typeof(ViewModelBase).IsAssignableFrom(t))
                        .OrderBy(t => t.Namespace == typeof(ViewModelBase).Namespace ? 0 : 1)
                        .FirstOrDefault();

                return ViewModelTypes[pageType] = vmType;
            }
        }

        private static Page Bovenste(Page main) => main?.Navigation.ModalStack.LastOrDefault() ?? main;

        /// <summary>
        /// Yields the shown chain, outermost first: NavigationPage to its current page, FlyoutPage
        /// to its Detail, MultiPage to its CurrentPage; any other page ends it.
        /// </summary>
        private static IEnumerable<Page> Zichtbaar(Page pagina)
        {
            for (var p = pagina; p != null;)
            {
                yield return p;

                switch (p)
                {
                    case NavigationPage navigatiePagina:
                        p = navigatiePagina.CurrentPage;
                        break;
                    case FlyoutPage flyoutPage:
                        p = flyoutPage.Detail;
                        break;
                    case MultiPage<Page> multiPage:
                        p = multiPage.CurrentPage;
                        break;
                    default:
                        p = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Yields the whole tree, parent before children: the full NavigationStack, flyout and
        /// detail, and every MultiPage child.
        /// </summary>
        private static IEnumerable<Page> Alle(Page pagina)
        {
            if (pagina == null) yield break;

            yield return pagina;

            var kinderen = pagina is NavigationPage navigatiePagina ? navigatiePagina.Navigation.NavigationStack
                : pagina is FlyoutPage flyoutPage ? new[] { flyoutPage.Flyout, flyoutPage.Detail }
                : pagina is MultiPage<Page> multiPage ? multiPage.Children
                : (IEnumerable<Page>) new Page[0];

            foreach (var kind in kinderen.SelectMany(Alle))
            {
                yield return kind;
            }
        }

        /// <summary>
        /// Unlike Alle, descends only into the NavigationStack and a FlyoutPage's Detail, so flyout
        /// menus and tab children never appear in the path.
        /// </summary>
        private static IEnumerable<string> Pad(Page pagina)
        {
            yield return Naam(pagina);

            var kinderen = pagina is NavigationPage navigatiePagina ? navigatiePagina.Navigation.NavigationStack
                : pagina is FlyoutPage flyoutPage ? new[] { flyoutPage.Detail }
                : (IEnumerable<Page>) new Page[0];

            foreach (var segment in kinderen.SelectMany(Pad))
            {
                yield return segment;
            }
        }

        /// <summary>
        /// The first registered name whose type matches the page's exact type, else the class name.
        /// </summary>
        private static string Naam(Page pagina)
        {
            lock (Paginas)
            {
                return Paginas.Where(p => p.Value.page == pagina.GetType()).Select(p => p.Key).FirstOrDefault()
                       ?? pagina.GetType().Name;
            }
        }

        /// <summary>
        /// Yields a page and then its BindingContext when they implement T, each object once, so a
        /// view model shared by several pages gets a single callback.
        /// </summary>
        private static IEnumerable<T> Doelen<T>(IEnumerable<Page> paginas)
        {
            var gezien = new HashSet<object>();

            foreach (var pagina in paginas.Where(p => p != null))
            {
                if (pagina is T view && gezien.Add(pagina)) yield return view;
                if (pagina.BindingContext is T viewModel && gezien.Add(viewModel)) yield return viewModel;
            }
        }

        private static void Roep<T>(IEnumerable<Page> paginas, Action<T> actie)
        {
            foreach (var doel in Doelen<T>(paginas).ToList())
            {
                actie(doel);
            }
        }

        private void Log(string actie, string pad, bool fromOutside) =>
            logger?.TrackEvent($"{actie} {pad}", new Dictionary<string, string>
            {
                { "bron", fromOutside ? "extern" : "app" }
            });

        private class Resultaat : INavigationResult
        {
            public Resultaat(bool success, Exception exception = null)
            {
                Success = success;
                Exception = exception;
            }

            public bool Success { get; }
            public Exception Exception { get; }
        }
    }
}
