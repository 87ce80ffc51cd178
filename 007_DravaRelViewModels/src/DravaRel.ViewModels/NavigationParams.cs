using System.Linq;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public static class NavigationParams
    {
        /// <summary>Dialog voor inloggen met andere optie.</summary>
        public const string LoginOptions = "login";

        /// <summary>Ververs de pagina op basis van parameters.</summary>
        public const string Refresh = "refresh";

        /// <summary>Bericht in de nieuweBerichtComponent.</summary>
        public const string Bericht = "bericht";

        public const string ModuleUrl = "moduleUrl";
        public const string ComponentName = "componentName";
        public const string Title = "title";
        public const string Parameters = "parameters";

        internal const string Afspraak = "afspraak";
        internal const string Deelnemer = "deelnemer";
        internal const string PreventRefresh = "preventRefresh";
        internal const string Toets = "toets";
        internal const string Koppeling = "koppeling";
        internal const string ToetsResultaat = "toetsResultaat";
        internal const string GoBack = "goBack";
        internal const string OnNavigateBack = "onNavigateBack";
        /// <summary>
        /// nameof makes the key the literal string "PincodeFlow".
        /// </summary>
        internal const string PincodeFlow = nameof(PincodeFlow);
        internal const string BerichtMap = nameof(BerichtMap);
        internal const string ReplyTo = "replyTo";
        internal const string ShowSnackbar = "showSnackbar";
        internal const string DatumTijd = "datumTijd";
        internal const string AutoNavigate = "autoNavigate";
        internal const string Mededeling = "mededeling";
        internal const string Bijlagen = "bijlagen";

        private static readonly NavigationParameters EmptyNavigationParameters = new NavigationParameters();

        /// <returns>
        /// An empty <see cref="NavigationParameters"/>, useful for expressiveness.
        /// </returns>
        public static NavigationParameters Empty { get; } = EmptyNavigationParameters;

        /// <returns><see cref="NavigationParameters"/> with <see cref="Refresh"/> = false,
        /// which makes any <see cref="ViewModelBase"/> the receiver of this, to do a refresh.
        /// Useful for doing a refresh and signaling streams not to ignore the request,
        /// like with <see cref="StreamExtensions.WhenNavigatedTo{TViewModel}"/> and
        /// <see cref="StreamExtensions.WhenNavigatedBackTo{TViewModel}"/>
        /// </returns>
        internal static NavigationParameters NormalRefresh
        {
            // Builds a new instance on each read, so callers may add to it.
            get
            {
                var normalRefreshParams = new NavigationParameters();
                normalRefreshParams.Add(Refresh, false);

                return normalRefreshParams;
            }
        }

        /// <param name="key"> key to exclude</param>
        /// <returns><see cref="INavigationParameters"/> with all key-value pairs,
        /// except for <see cref="key"/></returns>
        public static INavigationParameters Without(this INavigationParameters parameters, string key)
        {
            var retVal = new NavigationParameters();
            foreach (var param in parameters.Where(p => p.Key != key))
            {
                retVal.Add(param.Key, param.Value);
            }
            return retVal;
        }

        /// <summary>
        /// True only when PincodeFlow holds an AuthenticateViewModel or a subtype. Any other
        /// PincodeViewModelBase gives false. On false, vm is null despite its non-nullable type.
        /// </summary>
        public static bool TryGetAuthenticateParam(this INavigationParameters parameters, out AuthenticateViewModel vm)
        {
            if (parameters.TryGetValue(PincodeFlow, out PincodeViewModelBase pincodeVM) &&
                     pincodeVM is AuthenticateViewModel authenticateVM)
            {
                vm = authenticateVM;
                return true;
            }

            vm = null!;

            return false;
        }
    }
}
