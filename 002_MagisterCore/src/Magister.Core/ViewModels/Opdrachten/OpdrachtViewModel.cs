/*
 * Shows the details of one assignment, identified by the int passed as the navigation parameter.
 * Initialize reads the assignment synchronously from the provider's cache. InitializeAsync runs
 * only when connected: it requests the detail for the current child's person id and replaces
 * Opdracht and LastSynchronized with the result. Once the detail arrives, the assignment's
 * versions are loaded. If OpdrachtVersieStatusShouldChangeToGestart holds, the latest version is
 * then marked Gestart and sent back through the provider.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model.Base;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Extension;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using System.Reactive.Linq;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Extensions;

namespace Magister.Core.ViewModels.Opdrachten
{
	public class OpdrachtViewModel : BaseViewModel, IInitializable
	{

		#region Properties

		private readonly IOpdrachtenProvider opdrachtenProvider;
		private readonly IUserContextService userContextService;

		private Opdracht _opdracht;
		public Opdracht Opdracht
		{
			get { return _opdracht; }
			private set
			{
				if (Equals(_opdracht, value)) return;
				_opdracht = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Laatstkeer dat de opdrachten gesynchroniseerd waren met magister.
		/// </summary>
		DateTime lastSynchronized;
		public DateTime LastSynchronized
		{
			get { return lastSynchronized; }
			private set
			{
				if (DateTime.Equals(lastSynchronized, value)) return;
				SetProperty(ref lastSynchronized, value);
				// The display string is computed from LastSynchronized, so it is announced again
				// whenever the timestamp actually changes.
				RaisePropertyChanged(() => LastSynchronizedDisplay);
				OnPropertyChanged(nameof(LastSynchronizedDisplay));
			}
		}

		/// <summary>
		/// String in de header van het detailscherm die aangeeft hoe oud de informatie over het bericht is
		/// </summary>
		public string LastSynchronizedDisplay
		{
			get
			{
				return CalendarHelper.FormatLastSynchronized(LastSynchronized);
			}
		}

		#endregion

		#region Normals

		/// <summary>
		/// Opdracht ViewModel
		/// </summary>
		public OpdrachtViewModel(IOpdrachtenProvider opdrachtenProvider, IUserContextService userContextService)
		{
			this.opdrachtenProvider = opdrachtenProvider ?? throw new ArgumentNullException(nameof(opdrachtenProvider));
			this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
			PageTitle = ViewResourceStrings.DETAILS;
		}

		public override void Initialize(object parameter)
		{
			base.Initialize(parameter);
			// This is an unboxing cast, so a parameter that is not a boxed int throws
			// InvalidCastException.
			var opdrachtId = (int)parameter;
			Opdracht = opdrachtenProvider.GetOpdrachtFromCache(opdrachtId);
		}

		public override async Task InitializeAsync(object parameter)
		{
			var opdrachtId = (int)parameter;
			// When offline, the cached assignment loaded by Initialize stays on screen unchanged.
			if (IsConnected)
			{
				await Synchronize(opdrachtId);
			}
		}

		private async Task Synchronize(int opdrachtId)
		{
			IsBusy = true;
			// This method contains no await, so its task completes once the subscription is set
			// up, not when the request ends; IsBusy is cleared later, on the main thread, by the
			// finally callback.
			opdrachtenProvider.GetOpdrachtDetail(userContextService.HuidigKindPersoonId, opdrachtId)
				.Do(opdracht =>
					{
						Opdracht = opdracht;
						LastSynchronized = opdracht.LastSynchronized;
						// Concat subscribes to the conditional update only after the version load
						// completes. Observable.If evaluates its condition at that subscription,
						// and Defer postpones the version lookup, so both see the filled Versies.
						// This inner chain has its own subscription, apart from the outer error
						// handling.
						opdrachtenProvider.ExtendOpdrachtWithOpdrachtVersies(opdracht)
							.Concat(Observable.If(
								() => OpdrachtVersieStatusShouldChangeToGestart(opdracht),
								Observable.Defer(() =>
								{
									var latestOpdrachtVersie = opdracht.Versies.FirstOrDefault(versie => versie.VersieNummer == opdracht.LaatsteOpdrachtVersienummer);
									latestOpdrachtVersie.Status = OpdrachtStatus.Gestart;
									return opdrachtenProvider.UpdateOpdrachtVersie(latestOpdrachtVersie);
								})))
							.SubscribeLogOnError();
					})
				.FinallyOnMainThread(() => IsBusy = false)
				.SubscribeDefaultOnError(DialogService, UserAccountsProvider, AuthenticateService, userContextService);
		}

		private bool OpdrachtVersieStatusShouldChangeToGestart(Opdracht opdracht)
		{
			// All three checks must hold. A Leerling with write access to Opdracht whose latest
			// version is Geopend gets true; the same user with that version already Gestart, or a
			// user without write privilege, gets false.
			var isRoleLeerling = userContextService.Rol == Role.Leerling;
			var statusKanGestartWorden = opdracht.StatusLaatsteOpdrachtVersie == OpdrachtStatus.Geopend ||
										 opdracht.StatusLaatsteOpdrachtVersie == OpdrachtStatus.OpdrachtNieuw;

			var canWriteOpdracht = 	userContextService.HasPrivilege(PrivilegeName.Opdracht, AccessType.Write);
			return canWriteOpdracht && isRoleLeerling &&
				   statusKanGestartWorden;
		}
		#endregion

	}
}
