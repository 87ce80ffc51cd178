/*
 * Registers every page of the app for dependency injection and navigation. RegisterDependencies
 * lists each page type once, and the generic helper registers it twice: with the container so it
 * can be resolved, and with NavigationService. A page must be added here before it can be resolved
 * through the container.
 */
using DravaRel.ViewModels.Services;
using DravaRel.Views.Pages;
using DravaRel.Views.Pages.Mededelingen;
using Prism.Ioc;
using Xamarin.Forms;

namespace DravaRel.Views
{
    public static class ModuleInitializer
    {
        /// <summary>
        /// The order of the calls does not matter. Each page gets a plain type-to-itself
        /// registration and no singleton lifetime, and with UnityContainerRegistry that means a new
        /// page instance on every resolve.
        /// </summary>
        public static void RegisterDependencies(IContainerRegistry containerRegistry)
        {
            RegisterForNavigation<LoginPage>(containerRegistry);
            RegisterForNavigation<MainPage>(containerRegistry);
            RegisterForNavigation<StartPage>(containerRegistry);
            RegisterForNavigation<AfsprakenPage>(containerRegistry);
            RegisterForNavigation<AfspraakDetailPage>(containerRegistry);
            RegisterForNavigation<PersoonAfsprakenPage>(containerRegistry);
            RegisterForNavigation<RoosterwijzigingenPage>(containerRegistry);
            RegisterForNavigation<NewAfspraakPage>(containerRegistry);
            RegisterForNavigation<HuiswerkPage>(containerRegistry);
            RegisterForNavigation<LesverantwoordingenPage>(containerRegistry);
            RegisterForNavigation<VerantwoordingRegistratiePage>(containerRegistry);
            RegisterForNavigation<ToetsenPage>(containerRegistry);
            RegisterForNavigation<ToetsDetailPage>(containerRegistry);
            RegisterForNavigation<NewToetsPage>(containerRegistry);
            RegisterForNavigation<ToetsKoppelenPage>(containerRegistry);
            RegisterForNavigation<ToetsKoppelenStudiePage>(containerRegistry);
            RegisterForNavigation<ToetsResultatenPage>(containerRegistry);
            RegisterForNavigation<ToetsResultaatInvoerenPage>(containerRegistry);
            RegisterForNavigation<FirstTimeHerePage>(containerRegistry);
            RegisterForNavigation<ReaderPage>(containerRegistry);
            RegisterForNavigation<MappenPage>(containerRegistry);
            RegisterForNavigation<BerichtenPage>(containerRegistry);
            RegisterForNavigation<BerichtDetailPage>(containerRegistry);
            RegisterForNavigation<NewBerichtPage>(containerRegistry);
            RegisterForNavigation<BestandenPage>(containerRegistry);
            RegisterForNavigation<MededelingenPage>(containerRegistry);
            RegisterForNavigation<MededelingDetailPage>(containerRegistry);
            RegisterForNavigation<SearchPage>(containerRegistry);
            RegisterForNavigation<PersoonDetailsDashboardPage>(containerRegistry);
            RegisterForNavigation<PersoonContactgegevensPage>(containerRegistry);
            RegisterForNavigation<VerjaardagenPage>(containerRegistry);
            RegisterForNavigation<ProfielPage>(containerRegistry);
            RegisterForNavigation<InstellingenPage>(containerRegistry);
            RegisterForNavigation<OverDezeAppPage>(containerRegistry);
            RegisterForNavigation<FeedbackPage>(containerRegistry);
            RegisterForNavigation<PincodeWrapperPage>(containerRegistry);
            RegisterForNavigation<WebAppPage>(containerRegistry);
        }

        /// <summary>
        /// The Page constraint stops non-page types from being registered for navigation here.
        /// </summary>
        private static void RegisterForNavigation<TPage>(IContainerRegistry containerRegistry) where TPage : Page
        {
            // Uses only the plain Register form. The UnityContainerRegistry in this document
            // throws NotSupportedException for its named and factory overloads.
            containerRegistry.Register<TPage>();
            NavigationService.RegisterPage<TPage>();
        }
    }
}
