/*
 * Drives a modal screen for entering one participant's result on one test. Initialize reads a
 * "toetsResultaat" navigation parameter and fills the entry text, the selectable text values,
 * TeltMee, the warning flag and the cijfer being edited. For tests with a Volgnummer it then
 * builds a live, sorted list of KansResultaatViewModel items from Herkansingen and watches for the
 * entry with no Volgnummer, which supplies EindResultaat and DeelcijferOptie. Every save goes
 * through ToetsResultaatOpslaan, which sets IsBusy, asks for a pincode on published tests, fails
 * when offline and navigates back afterwards. Setters raise change notifications for the commands
 * that depend on them, so bindings re-read each command and its can-execute predicate.
 */
using DynamicData;
using DynamicData.Binding;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Exceptions.ServiceExceptions;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Interfaces;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;


namespace DravaRel.ViewModels
{
	/// <summary>
	/// The view sets InvokeScrollAction through IHasScrollCallback, and it is called with the
	/// test's Volgnummer once the entry without a Volgnummer turns up.
	/// </summary>
	public class ToetsResultaatInvoerenViewModel : ViewModelBase, IHasScrollCallback<int>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string cijferEntry;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool teltMee;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool showExistingCijferWarning;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IList<SelectableCijferTekstWaarde> cijferTekstWaarden;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ReadOnlyObservableCollection<KansResultaatViewModel> kansResultaten;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Cijfer eindResultaat;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private KolomDeelcijferOptie deelcijferOptie;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ToetsResultaatBase toetsResultaat;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isBusy;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isConnected;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Action<int> scrollAction;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Cijfer cijferToEdit;


		public ToetsResultaatInvoerenViewModel(IModel model, IServices services)
			: base(model, services)
		{
			// Starts with an empty list so SelectedCijferTekstWaarde and HeeftBeoordeling can be
			// read before Initialize runs.
			cijferTekstWaarden = new List<SelectableCijferTekstWaarde>();

			this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
		}

		public string CijferEntry
		{
			get => cijferEntry;
			set
			{
				// The comparison is ordinal: null equals null, but null and "" count as different
				// and both raise notifications.
				if (string.Equals(cijferEntry, value, StringComparison.Ordinal)) return;
				cijferEntry = value;
				OnPropertyChanged(nameof(ToetsResultaatOpslaanCommand));
				OnPropertyChanged(nameof(HeeftBeoordeling));
				OnPropertyChanged();
			}
		}
		public bool TeltMee
		{
			get => teltMee;
			internal set
			{
				if (teltMee == value) return;
				teltMee = value;
				OnPropertyChanged(nameof(ToetsResultaatOpslaanCommand));
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Can change after Initialize, because DeelcijferOptie is set later by the koppeling
		/// subscription in InitializeHerkansing.
		/// </summary>
		public bool IsHerkansing => ToetsResultaat != null && (ToetsResultaat.Toets.Volgnummer.HasValue && DeelcijferOptie != KolomDeelcijferOptie.Nee);
		public bool ShowExistingCijferWarning
		{
			get => showExistingCijferWarning;
			internal set
			{
				if (showExistingCijferWarning == value) return;
				showExistingCijferWarning = value;
				OnPropertyChanged();

			}
		}
		/// <summary>
		/// Selection changes made inside the items with SetIsSelect do not pass through this
		/// setter, so they raise none of these notifications.
		/// </summary>
		public IList<SelectableCijferTekstWaarde> CijferTekstWaarden
		{
			get => cijferTekstWaarden;
			internal set
			{
				if (Equals(cijferTekstWaarden, value)) return;
				cijferTekstWaarden = value;
				OnPropertyChanged(nameof(CijferTekstSelectedCommand));
				OnPropertyChanged(nameof(SelectedCijferTekstWaarde));
				OnPropertyChanged(nameof(ToetsResultaatOpslaanCommand));
				OnPropertyChanged(nameof(HeeftBeoordeling));
				OnPropertyChanged();
			}
		}
		public ReadOnlyObservableCollection<KansResultaatViewModel> KansResultaten
		{
			get => kansResultaten;
			internal set
			{
				if (Equals(kansResultaten, value)) return;
				kansResultaten = value;
				OnPropertyChanged();
			}
		}
		public Cijfer EindResultaat
		{
			get => eindResultaat;
			internal set
			{
				if (Equals(eindResultaat, value)) return;
				eindResultaat = value;
				OnPropertyChanged();
			}
		}
		public KolomDeelcijferOptie DeelcijferOptie
		{
			get => deelcijferOptie;
			internal set
			{
				if (deelcijferOptie == value) return;
				deelcijferOptie = value;
				OnPropertyChanged(nameof(IsHerkansing));
				OnPropertyChanged();
			}
		}
		public ToetsResultaatBase ToetsResultaat
		{
			get => toetsResultaat;
			internal set
			{
				if (Equals(toetsResultaat, value)) return;
				toetsResultaat = value;
				OnPropertyChanged(nameof(IsHerkansing));
				OnPropertyChanged(nameof(OpheffenCommand));
				OnPropertyChanged(nameof(CijferTekstSelectedCommand));
				OnPropertyChanged(nameof(ToetsResultaatOpslaanCommand));
				OnPropertyChanged();
			}
		}


		// Vrijstelling/inhalen overlay
		public bool ShowVrijstellingInhalenOverlay => IsVrijstelling || MoetInhalen;
		/// <summary>
		/// When neither flag is set this still yields the Inhalen label, but the overlay is hidden
		/// in that case.
		/// </summary>
		public string VrijstellingInhalenText => IsVrijstelling
			? Services.UI.TranslationService.Translate(() => AppResources.VrijstellingLabel)
			: Services.UI.TranslationService.Translate(() => AppResources.InhalenLabel);
		public string OpheffenText => IsVrijstelling
			? Services.UI.TranslationService.Translate(() => AppResources.VrijstellingOpheffenLabel)
			: Services.UI.TranslationService.Translate(() => AppResources.InhalenOpheffenLabel);
		public ICommand OpheffenCommand => Commands.GetLogCommand(() => OnOpheffenClicked(), () => IsConnected && !IsBusy);

		public bool IsBusy
		{
			get => isBusy;
			internal set
			{
				if (isBusy == value) return;
				isBusy = value;
				OnPropertyChanged(nameof(OpheffenCommand));
				OnPropertyChanged(nameof(CijferTekstSelectedCommand));
				OnPropertyChanged(nameof(OptionsClickCommand));
				OnPropertyChanged(nameof(ToetsResultaatOpslaanCommand));
				OnPropertyChanged();
			}
		}
		public bool IsConnected
		{
			get => isConnected;
			internal set
			{
				if (isConnected == value) return;
				isConnected = value;
				OnPropertyChanged(nameof(OpheffenCommand));
				OnPropertyChanged(nameof(ToetsResultaatOpslaanCommand));
				OnPropertyChanged();
			}
		}


		/// <summary>
		/// Leaves the modal page without saving anything.
		/// </summary>
		public ICommand CancelClickCommand => Commands.GetLogCommand(
			() => Services.UI.NavigationService.GoBackAsync(useModalNavigation: true));

		/// <summary>
		/// Selecting a value saves it immediately through OnCijferTekstSelected; there is no
		/// separate confirm step.
		/// </summary>
		public ICommand CijferTekstSelectedCommand => Commands.GetLogCommand<SelectableCijferTekstWaarde>(cijfertekst => OnCijferTekstSelected(cijfertekst),
			cijfertekst => !IsBusy);

		public ICommand OptionsClickCommand => Commands.GetLogCommand(
			() => OnOptionsClicked(), () => !IsBusy);

		/// <summary>
		/// Enabled only while connected and not busy, and saves with the current TeltMee value.
		/// </summary>
		public ICommand ToetsResultaatOpslaanCommand => Commands.GetLogCommand(
			() => ToetsResultaatOpslaan(() => UpdateToetsBeoordelingAction(TeltMee)), () =>
				IsConnected
				&& !IsBusy
				&& (ToetsResultaat == null
					|| !ToetsResultaat.Toets.IsGepubliceerd
					|| IsConnected));

		public Action<int> InvokeScrollAction
		{
			get => scrollAction;
			set
			{
				if (Equals(scrollAction, value)) return;
				scrollAction = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Null when no item is selected, including when the list is empty; the Wissen item yields
		/// a non-null entry whose Item is null.
		/// </summary>
		internal SelectableCijferTekstWaarde SelectedCijferTekstWaarde
			=> CijferTekstWaarden.FirstOrDefault(w => w.IsSelected);
		/// <summary>
		/// The overlay properties, labels and OpheffenCommand all derive from this value, so each
		/// one is re-notified here.
		/// </summary>
		internal Cijfer CijferToEdit
		{
			get => cijferToEdit;
			set
			{
				if (Equals(cijferToEdit, value)) return;
				cijferToEdit = value;
				OnPropertyChanged(nameof(IsVrijstelling));
				OnPropertyChanged(nameof(ShowVrijstellingInhalenOverlay));
				OnPropertyChanged(nameof(VrijstellingInhalenText));
				OnPropertyChanged(nameof(OpheffenText));
				OnPropertyChanged(nameof(OpheffenCommand));
				OnPropertyChanged(nameof(MoetInhalen));
				OnPropertyChanged();
			}
		}
		internal bool IsVrijstelling => CijferToEdit?.IsVrijstelling ?? false;

		internal bool MoetInhalen => CijferToEdit?.MoetInhalen ?? false;
		/// <summary>
		/// Example: CijferEntry "  " with only the Wissen item selected gives false; CijferEntry
		/// "7" gives true regardless of the selection.
		/// </summary>
		internal bool HeeftBeoordeling => SelectedCijferTekstWaarde?.Item != null
			|| !string.IsNullOrWhiteSpace(CijferEntry);


		/// <summary>
		/// Without the parameter it returns a completed Unit at once and leaves the view model
		/// empty.
		/// </summary>
		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			if (parameters.TryGetValue("toetsResultaat", out ToetsResultaatBase toetsResultaat))
			{
				var cijfer = toetsResultaat.Deelnemer.ActiveBeoordeling;
				// On a published test the definitive result decides whether the Wissen item
				// appears; otherwise the provisional result decides.
				var cijferResultaatLabelIsDefinitief = toetsResultaat.Toets.IsGepubliceerd
					? toetsResultaat.Deelnemer.HasDefinitieveBeoordeling
					: toetsResultaat.Deelnemer.HasVoorlopigeBeoordeling;
				// Text-input columns leave the numeric entry empty, so the selected text value
				// carries the result.
				CijferEntry = toetsResultaat.Koppeling.Kolom.IsTekstInvoeren ? null : cijfer?.Waarde;
				CijferTekstWaarden = CreateCijferTekstWaarden(toetsResultaat.Koppeling.Kolom.Teksten?.Waarden,
					cijfer, cijferResultaatLabelIsDefinitief);
				// With no active beoordeling the result counts by default.
				TeltMee = cijfer?.TeltMee ?? true;
				ShowExistingCijferWarning = !toetsResultaat.Toets.IsGepubliceerd // Is niet gepubliceerd
					&& !string.IsNullOrWhiteSpace(toetsResultaat.Deelnemer.DefinitieveBeoordeling?.Waarde); // en definitief cijfer heeft waarde
				// Must be assigned before CijferToEdit, which reads ToetsResultaat, and before
				// InitializeHerkansing, which dereferences it.
				ToetsResultaat = toetsResultaat;

				// Stel huidige bewerkt cijfer in
				CijferToEdit = toetsResultaat.Toets.IsGepubliceerd
					? ToetsResultaat?.Deelnemer?.DefinitieveBeoordeling
					: ToetsResultaat?.Deelnemer?.VoorlopigeBeoordeling;

				// The caller receives the herkansing-loading observable and can wait on it.
				return InitializeHerkansing();
			}
			return Observable.Return(Unit.Default);
		}

		/// <summary>
		/// Orders the texts by Waarde descending, marks the one whose Code equals selected.Waarde,
		/// and appends a Wissen item only when hasResult is true and selected has a non-blank
		/// Waarde. Example: Waarde 1, 3, 2 becomes 3, 2, 1. A null text list gives an empty list.
		/// </summary>
		private static IList<SelectableCijferTekstWaarde> CreateCijferTekstWaarden(
			IEnumerable<CijferTekstWaarde> cijferTeksten, Resultaat selected, bool hasResult)
			=> cijferTeksten
				?.OrderByDescending(waarde => waarde.Waarde)
				.Select(waarde => new SelectableCijferTekstWaarde(waarde, selected))
				.Concat(hasResult ? WissenButton(selected) : new List<SelectableCijferTekstWaarde>())
				.ToList() ?? new List<SelectableCijferTekstWaarde>();

		/// <summary>
		/// Yields zero or one item; the parameterless item has no CijferTekstWaarde and starts
		/// unselected.
		/// </summary>
		private static IEnumerable<SelectableCijferTekstWaarde> WissenButton(Resultaat selected)
		{
			if (!string.IsNullOrWhiteSpace(selected?.Waarde))
			{
				yield return new SelectableCijferTekstWaarde();
			}
		}

		private IObservable<Unit> InitializeHerkansing()
		{
			// Tests without a Volgnummer have no herkansing list, so KansResultaten stays null and
			// the method completes at once.
			if (ToetsResultaat.Toets.Volgnummer != null)
			{
				// Entries with a Volgnummer become KansResultaatViewModel items, flagged when
				// their Volgnummer matches this test's. DisposeMany disposes removed items, and
				// the list is sorted by Volgnummer ascending. Bind resets the collection instead
				// of replaying changes when a change set exceeds 25 changes. The subscription
				// lives as long as Subscriptions.
				ToetsResultaat.Toets.Herkansingen.ToObservableChangeSet(x => x.GetHashCode())
							.Filter(h => h.Volgnummer != null)
							.Transform(h => new KansResultaatViewModel(ToetsResultaat.Deelnemer.Beoordelingen,
									h, (h.Volgnummer == ToetsResultaat.Toets.Volgnummer)))
							.DisposeMany()
							.Sort(SortExpressionComparer<KansResultaatViewModel>.Ascending(t => t.Volgnummer))
							.Bind(out var kansResultaten, resetThreshold: 25)
							.Subscribe()
							.DisposeWith(Subscriptions);

				// The entry without a Volgnummer is the parent test; it is handled on the main
				// thread because the handler sets bound properties.
				ToetsResultaat.Toets.Herkansingen.ToObservableChangeSet(x => x.GetHashCode())
							.FilterTakeFirst(h => h.Volgnummer == null)
							.ObserveOn(RxApp.MainThreadScheduler)
							.Subscribe(bovenliggendeToets =>
							{
								// Loads the parent's koppelingen without waiting; errors go
								// through SubscribeDefaultOnError, and the change-set pipeline
								// below reacts once they arrive.
								Model.Toetsen
									.ExtendGerelateerdeToetsWithKoppelingen(bovenliggendeToets)
									.SubscribeDefaultOnError(Services);
								// Null when the participant has no beoordeling for the parent
								// test.
								EindResultaat = ToetsResultaat.Deelnemer.Beoordelingen
									.FirstOrDefault(b => b.IsFor(bovenliggendeToets));
								// Takes DeelcijferOptie from the koppeling whose Studievak belongs
								// to the participant's Studie, which in turn updates IsHerkansing.
								bovenliggendeToets.Koppelingen.ToObservableChangeSet(x => x.GetHashCode())
									.FilterTakeFirst(k => k.Studievak.Studie == ToetsResultaat.Deelnemer.Studie)
									.ObserveOn(RxApp.MainThreadScheduler)
									.Subscribe(k =>
									{
										DeelcijferOptie = k.Kolom.DeelcijferOptie;
									});

								// Volgnummer was checked non-null before these pipelines were
								// built.
								InvokeScrollAction?.Invoke(ToetsResultaat.Toets.Volgnummer.Value);
							})
							.DisposeWith(Subscriptions);

				// Bind assigns its out collection as soon as the pipeline is built, so it is set
				// before the herkansingen finish loading.
				KansResultaten = kansResultaten;

				// Herkansingen loaded by this call flow into both change-set pipelines above.
				return Model.Toetsen.ExtendToetsWithHerkansingen(ToetsResultaat.Toets);
			}
			return Observable.Return(Unit.Default);
		}

		/// <summary>
		/// Marks the tapped item before saving so SelectedCijferTekstWaarde returns it when
		/// UpdateToetsBeoordelingAction reads it.
		/// </summary>
		private IObservable<Unit> OnCijferTekstSelected(SelectableCijferTekstWaarde cijfertekst)
		{
			IsBusy = true;
			CijferTekstWaarden.ForEach(w => w.SetIsSelect(cijfertekst));
			return ToetsResultaatOpslaan(() => UpdateToetsBeoordelingAction(TeltMee));
		}
		/// <summary>
		/// With no selection, or with the Wissen item selected, CijferTekstWaarde.Wissen is sent.
		/// Without any beoordeling teltMee is forced to true, so clearing a result never stores it
		/// as not counting.
		/// </summary>
		private IObservable<Unit> UpdateToetsBeoordelingAction(bool teltMee)
			=> Model.Toetsen.UpdateToetsBeoordeling(ToetsResultaat.Toets, ToetsResultaat.Koppeling, ToetsResultaat.Deelnemer,
						SelectedCijferTekstWaarde?.Item ?? CijferTekstWaarde.Wissen,
						CijferEntry, HeeftBeoordeling ? teltMee : true);
		/// <summary>
		/// Lifts whichever flag is set, and toggles inhalen when neither is set.
		/// </summary>
		private IObservable<Unit> OnOpheffenClicked()
			=> ToetsResultaatOpslaan(() => IsVrijstelling
					? Model.Toetsen.ToggleVrijstelling(ToetsResultaat.Toets, ToetsResultaat.Deelnemer)
					: Model.Toetsen.ToggleInhalen(ToetsResultaat.Toets, ToetsResultaat.Deelnemer));
		/// <summary>
		/// On a published test a false pincode result is filtered out, so nothing is saved. IsBusy
		/// is reset on the main thread however the sequence ends.
		/// </summary>
		private IObservable<Unit> ToetsResultaatOpslaan(Func<IObservable<Unit>> opslaanAction)
		{
			IsBusy = true;
			var result = ToetsResultaat.Toets.IsGepubliceerd
				? Authenticate(AppResources.PublisherPincodeTitle)
					.Where(authenticateResult => authenticateResult)
					.SelectMany(Opslaan())
				: Opslaan();
			return result.FinallyOnMainThread(() => IsBusy = false);

			// Offline, NoInternetConnectionException goes into the stream and CatchDefaultOnError
			// handles it. Online, the page goes back after the save action ends, whether it
			// completes or fails.
			IObservable<Unit> Opslaan()
				=> (IsConnected ? opslaanAction()
							.FinallyOnMainThread(() => Services.UI.NavigationService.GoBackAsync(useModalNavigation: true))
					: Observable.Throw<Unit>(new NoInternetConnectionException()))
						.CatchDefaultOnError(Services);
		}
		/// <summary>
		/// The TeltMee toggle appears only when a beoordeling exists and neither vrijstelling nor
		/// inhalen is set; the inhalen and vrijstelling toggles always appear, labelled by their
		/// current state. Each button subscribes to its own save to start it.
		/// </summary>
		private async Task OnOptionsClicked()
		{
			await this.Services.UI.DialogService.DisplayActionSheet(CreateOptions().ToArray());

			IEnumerable<IActionSheetButton> CreateOptions()
			{
				if (!IsVrijstelling && !MoetInhalen && HeeftBeoordeling)
				{
					// Saves the opposite of TeltMee without changing the local property; the page
					// goes back after saving.
					yield return ActionSheetButton.CreateButton(TeltMee
							? Services.UI.TranslationService.Translate(() => AppResources.TeltNietMeeLabel)
							: Services.UI.TranslationService.Translate(() => AppResources.TeltWelMeeLabel),
						() => ToetsResultaatOpslaan(() =>
							UpdateToetsBeoordelingAction(!TeltMee))
			.Subscribe());
				}
				yield return ActionSheetButton.CreateButton(MoetInhalen
							? Services.UI.TranslationService.Translate(() => AppResources.InhalenOpheffenLabel)
							: Services.UI.TranslationService.Translate(() => AppResources.InhalenLabel),
						() => ToetsResultaatOpslaan(() =>
							Model.Toetsen.ToggleInhalen(ToetsResultaat.Toets, ToetsResultaat.Deelnemer))
							.Subscribe());

				yield return ActionSheetButton.CreateButton(IsVrijstelling
							? Services.UI.TranslationService.Translate(() => AppResources.VrijstellingOpheffenLabel)
							: Services.UI.TranslationService.Translate(() => AppResources.VrijstellingLabel),
						() => ToetsResultaatOpslaan(() =>
							Model.Toetsen.ToggleVrijstelling(ToetsResultaat.Toets, ToetsResultaat.Deelnemer))
							.Subscribe());
			}
		}

		/// <summary>
		/// The parameterless constructor builds the Wissen item. An item is selected when its Code
		/// equals the result's Waarde, and TeltNietMeeMessage is set only for a selected item whose
		/// result does not count. Example: Code "X" gives "X " followed by the lower-cased
		/// TeltNietMee label.
		/// </summary>
		public class SelectableCijferTekstWaarde : SelectableViewModel<CijferTekstWaarde>
		{
			public SelectableCijferTekstWaarde() : base(null, false) { }
			public SelectableCijferTekstWaarde(CijferTekstWaarde waarde, Resultaat selected) : base(waarde, waarde.Code == selected?.Waarde)
			{
				if (IsSelected && !selected.TeltMee)
				{
					TeltNietMeeMessage = waarde.Code + " " + AppResources.TeltNietMeeLabel.ToLower(System.Globalization.CultureInfo.CurrentCulture);
				}
			}

			public string TeltNietMeeMessage { get; }
		}
	}
}
