/*
 * Navigation for the app works from a static table that maps each Pages value to a page type and
 * an optional view-model type. Every public call builds its pages through CreatePage, places them
 * in the Xamarin.Forms page tree (pushed, modal, popup, main page or flyout detail) and then runs
 * InitializeAsync. Initialization has two phases: CreatePage runs the synchronous Initialize
 * before the page is shown, while InitializeAsync and OnNavigatedTo run after the page is placed.
 * CurrentNavigationPage finds where pushes go by walking from the top modal through
 * NavigationPage.CurrentPage and FlyoutPage.Detail. The static lifecycle hooks pass sleep, resume
 * and modal popping on to visible view models and to the aliased DravaRelNavigationService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravaRel.Views.Pages;
using Magister.Api;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels;
using Magister.Core.ViewModels.Base;
using Magister.UI.Interfaces;
using Magister.UI.Properties;
using Magister.UI.Views;
using Magister.UI.Views.Accounts;
using Magister.UI.Views.Agenda;
using Magister.UI.Views.Base;
using Magister.UI.Views.Opdrachten;
using Magister.UI.Views.Ouderavonden;
using Magister.UI.Views.Toestemmingen;
using Magister.UI.Views.Update;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using DravaRelNavigationService = DravaRel.ViewModels.Services.NavigationService;

namespace Magister.UI
{
    public class NavigationService : INavigationService, INotchCompatibility
    {
        /// <summary>
        /// Several keys share a page type; for example, Update and NewFeaturesNagger both build
        /// UpdatePage. A null view-model type means the page sets its own BindingContext, as
        /// AgendaPage does in its constructor.
        /// </summary>
        private static readonly Dictionary<Pages, (Type page, Type viewModel)> Paginas = new Dictionary<Pages, (Type page, Type viewModel)>
        {
            { Pages.BerichtMappenOP, (typeof(MappenPage), typeof(DravaRel.ViewModels.MappenViewModel)) },
            { Pages.BerichtenOP, (typeof(BerichtenPage), typeof(DravaRel.ViewModels.BerichtenViewModel)) },
            { Pages.BerichtOP, (typeof(BerichtDetailPage), typeof(DravaRel.ViewModels.BerichtDetailViewModel)) },
            { Pages.NewBerichtOP, (typeof(NewBerichtPage), typeof(DravaRel.ViewModels.NewBerichtViewModel)) },
            { Pages.BestandenOP, (typeof(BestandenPage), typeof(DravaRel.ViewModels.BestandenViewModel)) },
            { Pages.WebAppPageOP, (typeof(WebAppPage), typeof(DravaRel.ViewModels.WebAppViewModel)) },
            { Pages.Agenda, (typeof(AgendaPage), null) },
            { Pages.Afspraak, (typeof(AfspraakPage), typeof(AfspraakViewModel)) },
            { Pages.EditAfspraak, (typeof(Views.EditAfspraakPage), null) },
            { Pages.Huiswerk, (typeof(Views.HuiswerkPage), null) },
            { Pages.HuiswerkOverzicht, (typeof(HuiswerkOverzichtPage), null) },
            { Pages.Keuzewerktijd, (typeof(KeuzewerktijdKeuzePage), null) },
            { Pages.KeuzewerktijdInhoud, (typeof(KeuzewerktijdInhoudPage), null) },
            { Pages.BerichtMappen, (typeof(BerichtMappenPage), null) },
            { Pages.Berichten, (typeof(MededelingenPage), null) },
            { Pages.Bericht, (typeof(MededelingPage), null) },
            { Pages.NewBericht, (typeof(NewBerichtenPage), null) },
            { Pages.ContactZoeken, (typeof(ContactZoekenPage), null) },
            { Pages.Cijfers, (typeof(CijfersPage), null) },
            { Pages.CijferOverzicht, (typeof(CijferOverzichtPage), null) },
            { Pages.CijfersGerelateerdeKolommen, (typeof(CijfersGerelateerdeKolommenPage), null) },
            { Pages.CijferDetail, (typeof(CijferPage), null) },
            { Pages.LaatsteCijferOverzicht, (typeof(LaatsteCijfersPage), null) },
            { Pages.Afwezigheid, (typeof(AfwezigheidPage), null) },
            { Pages.Opdrachten, (typeof(OpdrachtenPage), null) },
            { Pages.Opdracht, (typeof(OpdrachtPage), null) },
            { Pages.MijnGegevensLeerling, (typeof(MijnGegevensPage), null) },
            { Pages.MijnGegevensEdit, (typeof(MijnGegevensEditPage), null) },
            { Pages.MijnGegevensOuder, (typeof(MijnGegevensOuderPage), null) },
            { Pages.OuderGegevensEdit, (typeof(OuderGegevensEditPage), null) },
            { Pages.MijnKindGegevens, (typeof(MijnKindGegevensOuderPage), null) },
            { Pages.Studiewijzers, (typeof(StudiewijzersPage), null) },
            { Pages.StudiewijzerOnderdelen, (typeof(StudiewijzerOnderdelenPage), null) },
            { Pages.StudiewijzerOnderdeel, (typeof(StudiewijzerOnderdeelPage), null) },
            { Pages.OverDezeApp, (typeof(Views.OverDezeAppPage), null) },
            { Pages.Leermiddelen, (typeof(LeermiddelenPage), null) },
            { Pages.Bronnen, (typeof(BronnenPage), null) },
            { Pages.ZiekMelden, (typeof(ZiekMeldenPage), null) },
            { Pages.DebugSettings, (typeof(DebugSettingsPage), null) },
            { Pages.Update, (typeof(UpdatePage), null) },
            { Pages.NewFeaturesNagger, (typeof(UpdatePage), null) },
            { Pages.KinderenAccounts, (typeof(KinderenAccountPage), null) },
            { Pages.AllAccounts, (typeof(AllAccountsPage), null) },
            { Pages.ListAccountsPage, (typeof(AllAccountsPage), null) },
            { Pages.Welkom, (typeof(WelkomCarouselPage), null) },
            { Pages.WelcomePage, (typeof(WelkomCarouselPage), null) },
            { Pages.HoofdMenu, (typeof(HoofdMenuPage), null) },
            { Pages.HoofdMenuPage, (typeof(HoofdMenuPage), null) },
            { Pages.Ouderavonden, (typeof(OuderavondenView), null) },
            { Pages.OuderavondDagdelenKiezer, (typeof(OuderavondDagdelenKiezerView), null) },
            { Pages.OuderavondDagdelenVoorkeurKiezer, (typeof(OuderavondDagdelenVoorkeurKiezerView), null) },
            { Pages.OuderavondPersoneelKeuze, (typeof(OuderavondPersoneelKeuzeView), null) },
            { Pages.OuderavondBelangrijkeInformatie, (typeof(OuderavondBelangrijkeInformatieView), null) },
            { Pages.ToestemmingenIntro, (typeof(ToestemmingenIntroPage), null) },
            { Pages.ToestemmingenNagger, (typeof(ToestemmingenIntroPage), null) },
            { Pages.Toestemmingen, (typeof(ToestemmingenView), null) },
            { Pages.ToestemmingenInformatie, (typeof(ToestemmingInformatie), null) },
            { Pages.ToestemmingenGelukt, (typeof(ToestemmingenGeluktPage), null) },
            { Pages.Toestemming, (typeof(ToestemmingPage), null) },
            { Pages.Themas, (typeof(ThemasPage), null) },
            { Pages.AfspraakStudiewijzer, (typeof(AfspraakStudiewijzersPage), typeof(AfspraakStudiewijzersViewModel)) },
            { Pages.Bijlagen, (typeof(BijlagenPage), typeof(BijlagenViewModel)) },
            { Pages.BijlagenPage, (typeof(BijlagenPage), typeof(BijlagenViewModel)) },
            { Pages.OuderavondInschrijvingSamenvatting, (typeof(OuderavondSamenvattingPage), typeof(Magister.Core.ViewModels.Ouderavonden.OuderavondSamenvattingViewModel)) },
        };

        /// <summary>
        /// CreatePage sets this to the last Pages value it built, so after SetFlyoutPage it holds
        /// the detail page. Reusing an already open page in NavigateToPageAsync leaves it
        /// unchanged.
        /// </summary>
        public Pages CurrentPage { get; private set; }

        /// <summary>
        /// Each App access throws InvalidOperationException when no Application exists, rather than
        /// failing later with a null reference.
        /// </summary>
        private static Application App => Application.Current ?? throw new InvalidOperationException("Er is geen Application");

        public async Task NavigateToPageAsync(Pages page, object parameter = null, bool alwaysNewPage = false)
        {
            // With no NavigationPage in the visible chain there is nowhere to push, so the page is
            // shown modally inside its own navigation page instead.
            var navigation = CurrentNavigationPage();
            if (navigation == null)
            {
                await NavigateToPageModalAsync(page, parameter);
                return;
            }

            var huidige = navigation.CurrentPage;
            // Paginas[page] throws KeyNotFoundException for an unregistered page before
            // CreatePage's message can be used. Page types are compared rather than Pages values,
            // so NewFeaturesNagger reuses an open UpdatePage.
            if (!alwaysNewPage && huidige?.GetType() == Paginas[page].page)
            {
                // The page already on top is re-initialized with the new parameter instead of a
                // duplicate being stacked; both phases run again on it.
                Initialize(huidige, parameter);
                await InitializeAsync(huidige, parameter);
                return;
            }

            // CreatePage has already run the synchronous Initialize; the async phase waits until
            // the push has completed.
            var nieuw = CreatePage(page, parameter);
            await navigation.PushAsync(nieuw);
            await InitializeAsync(nieuw, parameter);
        }

        public async Task NavigateToPageAsRootAsync(Pages page, object parameter = null)
        {
            var nieuw = CreatePage(page, parameter);
            // With a flyout, only the detail is replaced and the menu is kept, and setting
            // IsPresented to false closes the menu to show the new page. In both branches the
            // previous navigation stack is dropped.
            if (App.MainPage is FlyoutPage flyoutPage)
            {
                flyoutPage.Detail = new CustomNavigationPage(nieuw, this);
                flyoutPage.IsPresented = false;
            }
            else
            {
                App.MainPage = new CustomNavigationPage(nieuw, this);
            }
            await InitializeAsync(nieuw, parameter);
        }

        public async Task NavigateToPageModalAsync(Pages page, object parameter = null)
        {
            var nieuw = CreatePage(page, parameter);
            // Wrapping the page in a CustomNavigationPage gives the modal its own stack, which
            // CurrentNavigationPage then finds because it starts from the last modal.
            await App.MainPage.Navigation.PushModalAsync(new CustomNavigationPage(nieuw, this));
            await InitializeAsync(nieuw, parameter);
        }

        public async Task NavigateBackAsync()
        {
            var navigation = CurrentNavigationPage();
            // Pops within the current stack while it holds more than one page; at the stack's root
            // it closes the top modal instead; with neither, nothing happens.
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
                await navigation.PopAsync();
            else if (App.MainPage.Navigation.ModalStack.Count > 0)
                await App.MainPage.Navigation.PopModalAsync();
        }

        public async Task PushPopupPageAsync(Pages page, object parameter = null)
        {
            var nieuw = CreatePage(page, parameter);
            // The registered page type must derive from PopupPage, or this cast throws
            // InvalidCastException. PopupNavigation keeps popups outside the modal stack, so
            // CurrentNavigationPage never sees them.
            await PopupNavigation.Instance.PushAsync((PopupPage) nieuw);
            await InitializeAsync(nieuw, parameter);
        }

        public Task PopPopupAsync() => PopupNavigation.Instance.PopAsync();

        public Task SetMainPageAsync(Pages page, bool asNavigation = false) => SetMainPageAsync(page, null, asNavigation);

        public async Task SetMainPageAsync(Pages page, object parameter, bool asNavigation = false)
        {
            var nieuw = CreatePage(page, parameter);
            // With asNavigation, the page is wrapped so that later NavigateToPageAsync calls can
            // push onto it; a bare page makes those calls fall back to modal.
            App.MainPage = asNavigation ? new CustomNavigationPage(nieuw, this) : nieuw;
            await InitializeAsync(nieuw, parameter);
        }

        /// <summary>
        /// Builds a new flyout with the given page as the menu and the Agenda page as the detail,
        /// replacing the main page.
        /// </summary>
        public Task SetFlyoutPage(Pages page, object parameter = null) => SetFlyoutPage(page, Pages.Agenda, parameter);

        public async Task CreateOrUpdateFlyoutPageAsync(Pages page, object parameter = null)
        {
            // On first use, the HoofdMenu page becomes the menu and the requested page becomes its
            // detail; after that, only the detail is swapped and the menu page instance is kept.
            if (!(App.MainPage is FlyoutPage flyoutPage))
            {
                await SetFlyoutPage(Pages.HoofdMenu, page, parameter);
                return;
            }

            var detail = CreatePage(page, parameter);
            flyoutPage.Detail = new CustomNavigationPage(detail, this);
            flyoutPage.IsPresented = false;
            await InitializeAsync(detail, parameter);
        }

        public async Task UpdateHoofdMenu()
        {
            // Runs only the async phase on the existing menu page, with a null parameter; its
            // synchronous Initialize is not repeated.
            if (App.MainPage is FlyoutPage flyoutPage)
                await InitializeAsync(flyoutPage.Flyout, null);
        }

        public async Task PopToRootPageAsync()
        {
            var navigation = CurrentNavigationPage();
            if (navigation != null)
                await navigation.PopToRootAsync();
        }

        public void FixInitialPageNotchCompatibility()
        {
            if (CurrentNavigationPage() is CustomNavigationPage navigation)
                SetLastSynchronizedPadding(navigation);
        }

        public void SetLastSynchronizedPadding(CustomNavigationPage navigationPage)
        {
            // Applies only on iOS and only to a ContentPage: the bottom padding is set to 20 while
            // left, top and right keep their values. Because the value is assigned rather than
            // added, repeated calls still leave 20.
            if (Device.RuntimePlatform == Device.iOS && navigationPage.CurrentPage is ContentPage page)
                page.Padding = new Thickness(page.Padding.Left, page.Padding.Top, page.Padding.Right, 20);
        }

        public static void OnSleep(Page mainPage)
        {
            // Walks the visible chain from mainPage only, not from the modal stack. A view model
            // that is both a ViewModel and a BaseViewModel receives both hooks.
            foreach (var viewModel in Zichtbaar(mainPage).Select(p => p.BindingContext))
            {
                (viewModel as ViewModel)?.OnHide();
                (viewModel as BaseViewModel)?.OnDisappearing();
            }
            DravaRelNavigationService.OnSleep(mainPage);
        }

        public static void OnResume(Page mainPage)
        {
            // Mirrors OnSleep: the same visible view models get OnShow and OnAppearing before the
            // other navigation service resumes.
            foreach (var viewModel in Zichtbaar(mainPage).Select(p => p.BindingContext))
            {
                (viewModel as ViewModel)?.OnShow();
                (viewModel as BaseViewModel)?.OnAppearing();
            }
            DravaRelNavigationService.OnResume(mainPage);
        }

        public static void OnModalPopping(Page modal, Page mainPage) => DravaRelNavigationService.OnModalPopping(modal, mainPage);

        public static void OnModalPopped(Page modal)
        {
            // When the popped modal is a navigation page, every page in its stack is notified,
            // from a copy taken with ToList; any other modal counts as a single page.
            var paginas = modal is NavigationPage navigationPage ? navigationPage.Navigation.NavigationStack.ToList() : new List<Page> { modal };
            foreach (var pagina in paginas)
                (pagina as ICleanUpPage)?.Popped();
            DravaRelNavigationService.OnModalPopped(modal);
        }

        private async Task SetFlyoutPage(Pages menu, Pages detail, object parameter)
        {
            // Both pages receive the same parameter and run their synchronous Initialize before
            // the flyout exists.
            var menuPage = CreatePage(menu, parameter);
            var detailPage = CreatePage(detail, parameter);
            var flyoutPage = new FlyoutPage
            {
                Flyout = menuPage,
                Detail = new CustomNavigationPage(detailPage, this)
            };
            // When the menu view model implements IIsPresentedChanged, it is subscribed to the
            // flyout's opening and closing.
            if (menuPage.BindingContext is IIsPresentedChanged isPresentedChanged)
                flyoutPage.IsPresentedChanged += isPresentedChanged.IsPresentedChanged;

            // The main page is replaced before the async phase, so both pages are already in the
            // tree when InitializeAsync runs, menu first and then detail.
            App.MainPage = flyoutPage;
            await InitializeAsync(menuPage, parameter);
            await InitializeAsync(detailPage, parameter);
        }

        private Page CreatePage(Pages page, object parameter)
        {
            // An unknown Pages value throws KeyNotFoundException with the
            // AppResources.PaginaNietGevonden text, formatted with that value.
            if (!Paginas.TryGetValue(page, out var registratie))
                throw new KeyNotFoundException(string.Format(AppResources.PaginaNietGevonden, page));

            // A page with a parameterless constructor is created directly; any other page is
            // resolved from the container so its constructor dependencies are supplied.
            var pagina = registratie.page.GetConstructor(Type.EmptyTypes) != null
                ? (Page) Activator.CreateInstance(registratie.page)
                : (Page) DependencyContainer.Instance.Resolve(registratie.page);
            // A view model set by the page's own constructor takes precedence; the registered one
            // is resolved only when no BindingContext exists yet, which is how AfspraakPage gets
            // AfspraakViewModel.
            if (pagina.BindingContext == null && registratie.viewModel != null)
                pagina.BindingContext = DependencyContainer.Instance.Resolve(registratie.viewModel);

            CurrentPage = page;
            Initialize(pagina, parameter);
            return pagina;
        }

        private static void Initialize(Page pagina, object parameter)
        {
            // The first matching case wins, so a context that implements IInitializable and also
            // derives from ViewModel gets only IInitializable.Initialize. Prism view models
            // receive the parameter only when it already is an INavigationParameters, and an empty
            // set otherwise.
            switch (pagina.BindingContext)
            {
                case IInitializable initializable:
                    initializable.Initialize(parameter);
                    break;
                case ViewModel viewModel:
                    viewModel.Initialize(parameter);
                    break;
                case IInitialize prismViewModel:
                    prismViewModel.Initialize(parameter as INavigationParameters ?? new NavigationParameters());
                    break;
            }
        }

        private static async Task InitializeAsync(Page pagina, object parameter)
        {
            // ViewModel has no case of its own here, unlike in Initialize; a null page is
            // tolerated through the null-conditional access.
            switch (pagina?.BindingContext)
            {
                case IInitializable initializable:
                    await initializable.InitializeAsync(parameter);
                    break;
                case IInitializeAsync prismViewModel:
                    await prismViewModel.InitializeAsync(parameter as INavigationParameters ?? new NavigationParameters());
                    break;
            }
            (pagina?.BindingContext as INavigatedAware)?.OnNavigatedTo(parameter as INavigationParameters ?? new NavigationParameters());
        }

        private static NavigationPage CurrentNavigationPage()
        {
            // With MainPage null, both sides of ?? are null, the walk yields nothing and the
            // result is null. For example, a FlyoutPage whose Detail is a navigation page showing
            // a ContentPage yields [FlyoutPage, navigation page, ContentPage], and the navigation
            // page is returned.
            var top = App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            // When navigation pages are nested, LastOrDefault picks the innermost one.
            return Zichtbaar(top).OfType<NavigationPage>().LastOrDefault();
        }

        private static IEnumerable<Page> Zichtbaar(Page pagina)
        {
            // Yields the page itself, then descends through NavigationPage.CurrentPage or
            // FlyoutPage.Detail; any other page type, tabbed pages included, ends the chain.
            for (var p = pagina; p != null;)
            {
                yield return p;
                p = p is NavigationPage navigationPage ? navigationPage.CurrentPage
                    : p is FlyoutPage flyoutPage ? flyoutPage.Detail
                    : null;
            }
        }
    }
}
