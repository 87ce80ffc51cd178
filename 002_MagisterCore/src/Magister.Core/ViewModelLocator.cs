/*
 * Exposes each screen's view model as a static property that asks the shared
 * DependencyContainer.Instance to resolve it on every read. XAML or code can therefore reach a
 * view model by a property name without constructing it or its dependencies. Nothing is cached
 * here: two reads of the same property call Resolve twice. Whether those reads return the same
 * object depends on how the container registered that type. The container has to hold these types
 * before any property is read, because the getters do no check of their own.
 */
using Magister.Api;
using Magister.Core.ViewModels;
using Magister.Core.ViewModels.Accounts;
using Magister.Core.ViewModels.Gegevens;
using Magister.Core.ViewModels.Ouderavonden;
using Magister.Core.ViewModels.Opdrachten;
using Magister.Core.ViewModels.Leermiddelen;
using Magister.Core.ViewModels.Toestemmingen;

namespace Magister.Core
{
    /// <summary>
    /// Static and stateless; it holds no fields, and its only job is mapping property names to
    /// container lookups.
    /// </summary>
    public static class ViewModelLocator
    {
        /// <summary>
        /// There is no backing field. A binding that reads this once keeps the object it got, while
        /// a later read may receive a different one if the container builds a new object per
        /// Resolve.
        /// </summary>
        public static LaatsteCijfersViewModel LaatsteCijfersViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<LaatsteCijfersViewModel>();
            }
        }

        public static AfwezigheidViewModel AfwezigheidViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<AfwezigheidViewModel>();
            }
        }

        public static ZiekMeldenViewModel ZiekMeldenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ZiekMeldenViewModel>();
            }
        }

        /// <summary>
        /// Resolved like the others; the menu entries it presents are HoofdMenuDetailViewModel
        /// objects only if its own code builds them, since nothing here creates them.
        /// </summary>
        public static HoofdMenuViewModel HoofdMenuViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<HoofdMenuViewModel>();
            }
        }

        public static StudiewijzersViewModel StudiewijzersViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<StudiewijzersViewModel>();
            }
        }

        /// <summary>
        /// Plural "Onderdelen": a separate type from the singular StudiewijzerOnderdeelViewModel
        /// right below, and the two names differ only in their ending, so a binding naming the
        /// wrong one resolves the wrong screen's view model.
        /// </summary>
        public static StudiewijzerOnderdelenViewModel StudiewijzerOnderdelenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<StudiewijzerOnderdelenViewModel>();
            }
        }

        public static StudiewijzerOnderdeelViewModel StudiewijzerOnderdeelViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<StudiewijzerOnderdeelViewModel>();
            }
        }

        /// <summary>
        /// AfsprakenViewModel (list) and AfspraakViewModel (single item) below follow the same
        /// plural/singular pairing, as do Opdrachten/Opdracht, Mededelingen/Mededeling and
        /// Cijfers/Cijfer further down.
        /// </summary>
        public static AfsprakenViewModel AfsprakenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<AfsprakenViewModel>();
            }
        }

        public static AfspraakViewModel AfspraakViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<AfspraakViewModel>();
            }
        }

        public static OpdrachtenViewModel OpdrachtenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OpdrachtenViewModel>();
            }
        }

        public static OpdrachtViewModel OpdrachtViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OpdrachtViewModel>();
            }
        }

        public static KeuzewerktijdViewModel KeuzewerktijdViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<KeuzewerktijdViewModel>();
            }
        }

        public static KeuzewerktijdInhoudViewModel KeuzewerktijdInhoudViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<KeuzewerktijdInhoudViewModel>();
            }
        }

        public static BerichtMappenViewModel BerichtMappenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<BerichtMappenViewModel>();
            }
        }

        public static MededelingViewModel MededelingViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<MededelingViewModel>();
            }
        }

        public static MededelingenViewModel MededelingenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<MededelingenViewModel>();
            }
        }

        public static NewBerichtViewModel NewBerichtViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<NewBerichtViewModel>();
            }
        }

        public static ContactZoekenViewModel ContactZoekenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ContactZoekenViewModel>();
            }
        }

        public static EditAfspraakViewModel EditAfspraakViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<EditAfspraakViewModel>();
            }
        }

        public static HuiswerkViewModel HuiswerkViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<HuiswerkViewModel>();
            }
        }

        /// <summary>
        /// AfspraakStudiewijzersViewModel's constructor throws ArgumentNullException when the
        /// container hands it a null IStudiewijzersProvider or IUserContextService, so that
        /// exception surfaces through this getter. The object it returns still needs Initialize or
        /// InitializeAsync with an Afspraak before its list has contents.
        /// </summary>
        public static AfspraakStudiewijzersViewModel AfspraakStudiewijzersViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<AfspraakStudiewijzersViewModel>();
            }
        }

        public static OverDezeAppViewModel OverDezeAppViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OverDezeAppViewModel>();
            }
        }

        public static LeerlingGegevensEditViewModel LeerlingGegevensEditViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<LeerlingGegevensEditViewModel>();
            }
        }

        public static LeermiddelenViewModel LeermiddelenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<LeermiddelenViewModel>();
            }
        }

        public static OuderGegevensViewModel OuderGegevensViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OuderGegevensViewModel>();
            }
        }

        public static OuderGegevensEditViewModel OuderGegevensEditViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OuderGegevensEditViewModel>();
            }
        }

        public static HuiswerkOverzichtViewModel HuiswerkOverzichtViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<HuiswerkOverzichtViewModel>();
            }
        }

        public static BijlagenViewModel BijlagenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<BijlagenViewModel>();
            }
        }

        public static BronnenViewModel BronnenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<BronnenViewModel>();
            }
        }

        public static UpdateViewModel UpdateViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<UpdateViewModel>();
            }
        }

        /// <summary>
        /// The property name carries a V2 suffix that the type name does not. Code or markup that
        /// reaches this view model by property name must use KinderenAccountViewModelV2, and
        /// renaming the property breaks those lookups even though the type is unchanged.
        /// </summary>
        public static KinderenAccountViewModel KinderenAccountViewModelV2
        {
            get
            {
                return DependencyContainer.Instance.Resolve<KinderenAccountViewModel>();
            }
        }

        public static AllAccountsViewModel AllAccountsViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<AllAccountsViewModel>();
            }
        }

        /// <summary>
        /// CijferOverzichtViewModel, CijfersViewModel, CijferViewModel and
        /// CijferGerelateerdeKolommenViewModel are four separate types resolved independently;
        /// reading one never resolves or refreshes the others.
        /// </summary>
        public static CijferOverzichtViewModel CijferOverzichtViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<CijferOverzichtViewModel>();
            }
        }

        public static CijfersViewModel CijfersViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<CijfersViewModel>();
            }
        }

        public static CijferViewModel CijferViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<CijferViewModel>();
            }
        }

        public static CijferGerelateerdeKolommenViewModel CijferGerelateerdeKolommenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<CijferGerelateerdeKolommenViewModel>();
            }
        }

        public static WelkomViewModel WelkomViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<WelkomViewModel>();
            }
        }

        /// <summary>
        /// Exposed with no condition here, like every other property; any limit on when this view
        /// model is used has to come from its callers or the view model itself.
        /// </summary>
        public static DebugSettingsViewModel DebugSettingsViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<DebugSettingsViewModel>();
            }
        }

        public static OuderavondenViewModel OuderavondenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OuderavondenViewModel>();
            }
        }

        public static DagdelenKiezerViewModel DagdelenKiezerViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<DagdelenKiezerViewModel>();
            }
        }

        /// <summary>
        /// The property name is not the type name: reading DagdeelVoorkeurKiezerViewModel resolves
        /// VoorkeurDagdeelEnTijdwensKiezerViewModel, so searches by type name will not find uses of
        /// this property.
        /// </summary>
        public static VoorkeurDagdeelEnTijdwensKiezerViewModel DagdeelVoorkeurKiezerViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<VoorkeurDagdeelEnTijdwensKiezerViewModel>();
            }
        }

        public static OuderavondPersoneelKeuzeViewModel OuderavondPersoneelKeuzeViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OuderavondPersoneelKeuzeViewModel>();
            }
        }

        public static OuderavondBelangrijkeInformatieViewModel OuderavondBelangrijkeInformatieViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<OuderavondBelangrijkeInformatieViewModel>();
            }
        }

        /// <summary>
        /// The Toestemmingen properties (intro, list, information, success and single item) each
        /// resolve their own type; they share no state through this class.
        /// </summary>
        public static ToestemmingenIntroViewModel ToestemmingenIntroViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ToestemmingenIntroViewModel>();
            }
        }

        public static ToestemmingenViewModel ToestemmingenViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ToestemmingenViewModel>();
            }
        }

        public static ToestemmingenInformatieViewModel ToestemmingenInformatieViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ToestemmingenInformatieViewModel>();
            }
        }

        public static ToestemmingenGeluktViewModel ToestemmingenGeluktViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ToestemmingenGeluktViewModel>();
            }
        }

        public static ToestemmingViewModel ToestemmingViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ToestemmingViewModel>();
            }
        }

        public static KindGegevensViewModel KindGegevensViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<KindGegevensViewModel>();
            }
        }

        public static KindGegevensOuderViewModel KindGegevensOuderViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<KindGegevensOuderViewModel>();
            }
        }

        /// <summary>
        /// Last mapping; adding a screen means adding a property in this same form and making sure
        /// the container can resolve its type and all of its constructor dependencies.
        /// </summary>
        public static ThemasViewModel ThemasViewModel
        {
            get
            {
                return DependencyContainer.Instance.Resolve<ThemasViewModel>();
            }
        }
    }
}
