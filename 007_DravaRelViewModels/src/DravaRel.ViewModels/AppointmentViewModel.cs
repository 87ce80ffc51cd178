/*
 * Shows an appointment received through navigation parameters and keeps three display values in
 * step with its collections: a comma-joined list of student, group and study participants, a list
 * of staff participants, and whether any location exists. Initialize reads the "afspraak"
 * parameter and builds reactive pipelines over Deelnames and Locaties, and each pipeline's
 * subscription is disposed with Subscriptions. Each participant pipeline filters by type, formats
 * each participant, and joins the current results into one string.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
	public class AppointmentViewModel : SimpleViewModelBase, IChildViewModel
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Afspraak _afspraak;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _deelnemersList = string.Empty;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _staffMembersList = string.Empty;
		
		public AppointmentViewModel(IModel model, Services.IServices services)
			: base(model, services)
		{
		}
		
		public Afspraak Afspraak
		{
			get => _afspraak;
			private set
			{
				if (Equals(_afspraak, value)) return;
				_afspraak = value;
				OnPropertyChanged();
			}
		}
		
		public bool HasStaffMembers => !string.IsNullOrWhiteSpace(StaffMembersList);
		
		public bool HasStudents => !string.IsNullOrWhiteSpace(DeelnemersList);
		
		public string StaffMembersList
		{
			get => _staffMembersList;
			set
			{
				if (string.Equals(_staffMembersList, value, StringComparison.Ordinal)) return;
				_staffMembersList = value;
				// HasStaffMembers is computed from this string and has no setter, so its change
				// must be raised here.
				OnPropertyChanged(nameof(HasStaffMembers));
				OnPropertyChanged();
			}
		}
		
		public string DeelnemersList
		{
			get => _deelnemersList;
			set
			{
				if (string.Equals(_deelnemersList, value, StringComparison.Ordinal)) return;
				_deelnemersList = value;
				// HasStudents is computed from this string, so it is notified alongside it.
				OnPropertyChanged(nameof(HasStudents));
				OnPropertyChanged();
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasLocation;
		
		public bool HasLocation
		{
			get => _hasLocation;
			set
			{
				if (_hasLocation == value) return;
				_hasLocation = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Forwards to the explicit interface implementation, so callers through the base class and
		/// through IChildViewModel run the same code.
		/// </summary>
		public override IObservable<System.Reactive.Unit> Initialize(INavigationParameters parameters) =>
			((IChildViewModel) this).Initialize(parameters);

		IObservable<System.Reactive.Unit> IChildViewModel.Initialize(INavigationParameters parameters)
		{
			// Without the parameter no pipelines are made and the lists stay empty, but a single
			// Unit is still returned.
			if (parameters.TryGetValue("afspraak", out Afspraak afspraak))
			{
				Afspraak = afspraak;
				
				// This change-set source feeds both participant pipelines below.
				var deelnamesChanges = Afspraak.Deelnames.ToObservableChangeSet();
				
				// StartWith gives the list an empty value before the first change set arrives.
				FormatDeelname(deelnamesChanges, d => d.Type == DeelnameType.Leerling || d.Type == DeelnameType.Groep || d.Type == DeelnameType.Studie)
					.StartWith(string.Empty)
					.Subscribe(res => DeelnemersList = res)
					.DisposeWith(Subscriptions);
				
				FormatDeelname(deelnamesChanges, d => d.Type == DeelnameType.Medewerker)
					.StartWith(string.Empty)
					.Subscribe(res => StaffMembersList = res)
					.DisposeWith(Subscriptions);

				// ToCollection yields the whole current collection after every change, so
				// HasLocation turns true once one location exists and false when the last one is
				// removed.
				Afspraak.Locaties.ToObservableChangeSet().ToCollection()
					.Select(locaties => locaties.Any())
					.StartWith(false)
					.Subscribe(res => HasLocation = res)
					.DisposeWith(Subscriptions);
			}
			
			return Observable.Return(System.Reactive.Unit.Default);
		}

		/// <summary>
		/// Filter keeps the matching participants, Transform formats each one, and ToCollection
		/// hands over the full current set, which is joined with ", " between items; for example, a
		/// student with Roepnaam "X", Tussenvoegsel null and Achternaam "Y" plus a group described
		/// as "G" give "X Y, G".
		/// </summary>
		private static IObservable<string> FormatDeelname(IObservable<IChangeSet<Deelname>> source, Func<Deelname, bool> deelnamePredicate) =>
			source
				.Filter(deelnamePredicate)
				.Transform(FormatDeelname)
				.ToCollection()
				.Select(deelnames => string.Join(string.Empty, deelnames.Intersperse(", ")));

		private static string FormatDeelname(Deelname d)
		{
			// Any type outside these four becomes an empty string.
			switch (d.Type)
			{
				case DeelnameType.Leerling:
					return FormatLeerling(d);

				case DeelnameType.Groep:
					return FormatGroep(d);

				case DeelnameType.Medewerker:
					return FormatMedewerker(d);

				case DeelnameType.Studie:
					return FormatStudie(d);

				default:
					return string.Empty;
			}
		}
		
		/// <summary>
		/// The space after Roepnaam is always added, and PadIfNotNull adds a second one only when a
		/// tussenvoegsel exists: "X", "van", "Y" gives "X van Y".
		/// </summary>
		private static string FormatLeerling(Deelname d) =>
			d.Roepnaam + " " + PadIfNotNull(d.Tussenvoegsel) + d.Achternaam;
		
		/// <summary>
		/// A null description becomes an empty entry rather than a null.
		/// </summary>
		private static string FormatGroep(Deelname d) =>
			d.Omschrijving ?? "";
		
		private static string FormatStudie(Deelname d) =>
			d.Omschrijving ?? "";
		
		private static string FormatMedewerker(Deelname d) =>
			d.Voorletters + " " + PadIfNotNull(d.Tussenvoegsel) + d.Achternaam;
		
		/// <summary>
		/// Only null is skipped: an empty tussenvoegsel still yields a single space.
		/// </summary>
		private static string PadIfNotNull(string value) =>
			value == null
				? string.Empty
				: value + " ";
	}
}
