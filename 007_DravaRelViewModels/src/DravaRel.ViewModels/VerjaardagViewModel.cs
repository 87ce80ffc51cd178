/*
 * Loads the jarigen list, adds details, stamklas and photo to each Leerling, and only then
 * publishes the list to Jarigen. Selecting a Leerling opens its detail dashboard modally.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DravaRel.ViewModels
{
	public class VerjaardagenViewModel : ViewModelBase
	{
		public VerjaardagenViewModel(IModel model, IServices services) : base(model, services)
		{
		}

		public bool IsBusy
		{
			get => isBusy;
			private set
			{
				if (isBusy == value)
					return;

				isBusy = value;

				OnPropertyChanged(nameof(LeerlingSelectedCommand));
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		public bool IsBusyRefreshing
		{
			get => isBusyRefreshing;
			set
			{
				if (isBusyRefreshing == value)
					return;

				isBusyRefreshing = value;

				OnPropertyChanged(nameof(IsBusyRefreshing));
			}
		}

		public IList<Leerling> Jarigen
		{
			get => jarigen;
			internal set
			{
				if (Equals(jarigen, value))
					return;

				jarigen = value;

				OnPropertyChanged(nameof(Jarigen));
			}
		}

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			parameters.TryGetValue("refresh", out bool refresh);

			// IsBusy stays false while a pull-to-refresh has already set IsBusyRefreshing; refresh
			// only goes to GetJarigenAsync.
			IsBusy = !IsBusyRefreshing;

			return Model.Personen.GetJarigenAsync(refresh)
						.SelectMany(jarigen => jarigen.Select(ExtendLeerling).Merge().ToList().DoOnMainThread(_ => Jarigen = jarigen))
						.FinallyOnMainThread(() => IsBusy = IsBusyRefreshing = false)
						.ToUnit();
		}

		private IObservable<Unit> ExtendLeerling(Leerling l)
		{
			// AutoConnect(2) starts one shared details request only after both subscribers below
			// attach. Stamklas and photo wait for the first details item.
			var persoonDetails = Model.Personen.ExtendPersoonWithDetails(l).CatchLogOnError().Publish().AutoConnect(2);
			var debrigement = persoonDetails.Take(1).SelectMany(_ => Model.Personen.ExtendLeerlingWithStamklas(l).Merge(Model.Personen.ExtendPersonWithFoto(l)));

			// Catch turns any failure into a single Unit, so one failing Leerling does not stop
			// the whole list.
			return persoonDetails.Merge(debrigement).Catch(Observable.Return(Unit.Default));
		}

		private async Task NavigateToDetail(Leerling leerling)
		{
			await Services.UI.NavigationService.NavigateAsync(GetViewName<PersoonDetailsDashboardViewModel>(), new NavigationParameters { { "deelnemer", leerling } }, animated: false, useModalNavigation: true);
		}

		public ICommand LeerlingSelectedCommand => Commands.GetLogCommand<Leerling>(async leerling => await NavigateToDetail(leerling), persoon => !IsBusy, nameof(LeerlingSelectedCommand));

		private bool isBusy;
		private bool isBusyRefreshing;
		private IList<Leerling> jarigen;
	}
}
