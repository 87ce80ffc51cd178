/*
 * Shows one lesson appointment: it keeps pupil counts, a registrations flag and four randomly
 * picked pupils, and offers commands that open the registrations and homework screens. Initialize
 * takes the appointment from the navigation parameters, subscribes to changes in its pupils and
 * their records, and returns the loading observable from the model. Each change re-raises the
 * derived counts on the main thread. IsBusy is set around each navigation and is re-raised with
 * both commands, whose can-execute conditions read it.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.ViewModels.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using Prism.Navigation;
using ReactiveUI;
using Prism.Commands;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DynamicData.Binding;
namespace DravaRel.ViewModels
{
	public class LessonViewModel : ViewModelBase, IChildViewModel
	{
		private Afspraak _afspraak;
		private  LeerlingDeelnemer[] _fourRandomLeerlingen;
		private bool _isBusy;
		public LessonViewModel(IModel model,
		                       IServices services,
		                       LesverantwoordingenViewModel lesverantwoordingenViewModel) : base(model,
		                                                                                         services)
		{
			// The child view model is registered here and read back through GetChildViewModel in
			// the LesverantwoordingenViewModel property; a null argument throws before
			// registration.
			AddChildViewModel(lesverantwoordingenViewModel ?? throw new ArgumentNullException(nameof(lesverantwoordingenViewModel)));
		}
		public Afspraak Afspraak {
			get { return _afspraak; }
			private set
			{
				// Any change of appointment also changes every count derived from it, so those
				// properties and the homework command, whose can-execute condition reads Afspraak,
				// are re-raised as well.
				if (Equals(_afspraak, value))
					return;
				_afspraak = value;
				OnPropertyChanged(nameof(LeerlingenCount));
				OnPropertyChanged(nameof(AanwezigCount));
				OnPropertyChanged(nameof(AfwezigCount));
				OnPropertyChanged(nameof(HasRegistraties));
				OnPropertyChanged(nameof(HuiswerkToetsenClickedCommand));
				OnPropertyChanged();
			}
		}
		public LesverantwoordingenViewModel LesverantwoordingenViewModel => GetChildViewModel<LesverantwoordingenViewModel>();
		public int LeerlingenCount => Afspraak?.Leerlingen.Count ?? 0;
		/// <summary>
		/// A pupil counts once even when both conditions hold, because the two are joined per
		/// pupil. Example: 25 pupils, 3 with an absence reason, 1 present in another lesson and
		/// also marked absent gives AfwezigCount 3 and AanwezigCount 22.
		/// </summary>
		public int AfwezigCount => Afspraak?.Leerlingen.Count(d =>
			                                                   d.Verantwoordingen.Any(v => v.Reden.IsAfwezig) ||
			                                                   d.PresentInOtherLesson) ?? 0;
		public int AanwezigCount => LeerlingenCount - AfwezigCount;
		public bool HasRegistraties => Afspraak?.HasRegistraties ?? false;
		public LeerlingDeelnemer[] FourRandomLeerlingen {
			get { return _fourRandomLeerlingen; }
			private set
			{
				// Arrays compare by reference here, so any newly built array counts as a change
				// and raises the four Leerling properties.
				if (Equals(FourRandomLeerlingen, value))
					return;
				_fourRandomLeerlingen = value;
				OnPropertyChanged(nameof(Leerling1));
				OnPropertyChanged(nameof(Leerling2));
				OnPropertyChanged(nameof(Leerling3));
				OnPropertyChanged(nameof(Leerling4));
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// The public override and the interface member share one body, so both entry points take
		/// the same path.
		/// </summary>
		public override IObservable<Unit> Initialize(INavigationParameters parameters) => ((IChildViewModel)this).Initialize(parameters);
		IObservable<Unit> IChildViewModel.Initialize(INavigationParameters parameters)
		{
			if (parameters.TryGetValue("afspraak", out Afspraak afspraak)) {
				// Without an "afspraak" parameter, or when it has no teaching time, Afspraak stays
				// unchanged, no subscriptions are made and a single completed Unit is returned.
				if (afspraak.HasOnderwijstijd) {
					Afspraak = afspraak;
					var leerlingenChanged = Afspraak.Leerlingen.ToObservableChangeSet()
					                                 .ToUnit();
					var verantwoordingenChanged = Afspraak.Leerlingen.ToObservableChangeSet()
					                                       .TransformMany(v => v.Verantwoordingen)
					                                       .ToUnit();
					var andereVerantwoordingenChanged = Afspraak.Leerlingen.ToObservableChangeSet()
					                                       .TransformMany(v => v.AndereAfspraakVerantwoordingen)
					                                       .ToUnit();
					// A burst of list changes becomes one refresh after 100 ms of quiet, raised on
					// the main thread; the subscription ends when Subscriptions is disposed.
					new List<IObservable<Unit>> {
							leerlingenChanged,
							verantwoordingenChanged,
							andereVerantwoordingenChanged
						}.Merge()
						 .Throttle(TimeSpan.FromMilliseconds(100))
						 .ObserveOn(RxApp.MainThreadScheduler)
						 .Subscribe(_ =>
						            {
							            RaisePropertyChanged(() => HasRegistraties);
							            RaisePropertyChanged(() => LeerlingenCount);
							            RaisePropertyChanged(() => AanwezigCount);
							            RaisePropertyChanged(() => AfwezigCount);
						            })
						 .DisposeWith(Subscriptions);
					// The caller receives the observable that extends the appointment with pupils
					// and records, and SetRandomLeerlingen is handed to FinallyOnMainThread.
					return Model.Afspraken.ExtendAfspraakWithLeerlingenEnVerantwoordingen(Afspraak, false)
					            .FinallyOnMainThread(SetRandomLeerlingen);
				}
			}
			return Observable.Return(Unit.Default);
		}
		private void SetRandomLeerlingen()
		{
			// A full set of four is kept across calls. With fewer than four pupils the array is
			// shorter, so every call shuffles again. Example: 2 pupils give a length-2 array, and
			// Leerling3 and Leerling4 are null.
			if (FourRandomLeerlingen == null || FourRandomLeerlingen.Length != 4) {
				// Ordering by fresh GUIDs shuffles the pupils before the first four are taken; a
				// null Afspraak leaves the array null.
				FourRandomLeerlingen = Afspraak?
					.Leerlingen
					.OrderBy(x => Guid.NewGuid())
					.Take(4)
					.ToArray();
				RaisePropertyChanged(() => Leerling1);
				RaisePropertyChanged(() => Leerling2);
				RaisePropertyChanged(() => Leerling3);
				RaisePropertyChanged(() => Leerling4);
			}
		}
		/// <summary>
		/// Both commands are blocked while IsBusy is true, so a second tap during navigation does
		/// nothing.
		/// </summary>
		public ICommand LesregistratiesClickedCommand => Commands.GetLogCommand(async () => await OnLesregistratiesClicked(),
		                                                                  () => !IsBusy,
		                                                                  nameof(LesregistratiesClickedCommand));
		public ICommand HuiswerkToetsenClickedCommand => Commands.GetLogCommand(async () => await OnHuiswerkToetsenClicked(),
		                                                                  () => !IsBusy &&
		                                                                        Afspraak != null &&
		                                                                        (!Afspraak.IsVerantwoord ||
		                                                                         Afspraak.HasHuiswerk),
		                                                                  nameof(HuiswerkToetsenClickedCommand));
		/// <summary>
		/// Navigation passes the appointment under the same "afspraak" key that Initialize reads.
		/// </summary>
		private async Task NavigateToVerantwoordingenView()
		{
			IsBusy = true;
			await Services.UI.NavigationService.NavigateAsync(GetViewName<LesverantwoordingenViewModel>(),
			                                                  new NavigationParameters {
					                                                  { "afspraak", Afspraak }
			                                                  },
			                                                  false,
			                                                  true);
			IsBusy = false;
		}
		private async Task NavigateToHuiswerkToetsenView()
		{
			IsBusy = true;
			await Services.UI.NavigationService.NavigateAsync(GetViewName<HuiswerkViewModel>(),
			                                                  new NavigationParameters {
					                                                  { "afspraak", Afspraak }
			                                                  },
			                                                  true,
			                                                  true);
			IsBusy = false;
		}
		private async Task OnLesregistratiesClicked()
		{
			await NavigateToVerantwoordingenView();
		}
		private async Task OnHuiswerkToetsenClicked()
		{
			await NavigateToHuiswerkToetsenView();
		}
		public bool IsBusy {
			get { return _isBusy; }
			internal set
			{
				if (_isBusy == value)
					return;
				_isBusy = value;
				OnPropertyChanged(nameof(LesregistratiesClickedCommand));
				OnPropertyChanged(nameof(HuiswerkToetsenClickedCommand));
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// ElementAtOrDefault returns null for positions past the end of a short array.
		/// </summary>
		public Leerling Leerling1 => FourRandomLeerlingen?.ElementAtOrDefault(0);
		public Leerling Leerling2 => FourRandomLeerlingen?.ElementAtOrDefault(1);
		public Leerling Leerling3 => FourRandomLeerlingen?.ElementAtOrDefault(2);
		public Leerling Leerling4 => FourRandomLeerlingen?.ElementAtOrDefault(3);
	}
}
