/*
 * Represents a single study's link within a test. It follows the Koppeling whose Studievak.Studie
 * is this study and exposes that link, its Kolom and its period description for binding. The
 * parent creates one of these for each study and disposes it, which ends its subscriptions.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using ReactiveUI;

namespace DravaRel.ViewModels
{
	public class ToetsKoppelingViewModel : ExtendedBindableObject, IDisposable
	{
		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Koppeling koppeling;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string periodeOmschrijving;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Kolom kolom;

		private readonly CompositeDisposable subscriptions = new CompositeDisposable();
		#endregion

		#region Constructors
		public ToetsKoppelingViewModel(Toets toets, Studie studie)
		{
			// The cache is keyed by each item's hash code and is built once, here. Every
			// subscription below connects to it separately and first receives the current items.
			// SelectMany flattens each change set into single changes, and Where keeps only the
			// links for this study.
			var query = toets.Koppelingen
					.ToObservableChangeSet(x => x.GetHashCode())
					.AsObservableCache()
					.Connect()
					.SelectMany(updates => updates)
					.Select(c => c.Current)
					.Where(k => k.Studievak.Studie == studie);

			// Only this subscription is moved to the main thread; the two below run on whatever
			// thread emits the change.
			query
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(koppeling => Koppeling = koppeling)
					.DisposeWith(subscriptions);

			// If no Kolom is set, the displayed text falls back to the no-column label.
			query.WhenValueChangedWithFallback(koppeling => koppeling.Kolom.Periode.Omschrijving, AppResources.NoKolomSelectedLabel)
				.Subscribe(naam => PeriodeOmschrijving = naam)
					.DisposeWith(subscriptions);

			query.WhenValueChangedWithFallback(koppeling => koppeling.Kolom, null)
				.Subscribe(kolom => Kolom = kolom)
					.DisposeWith(subscriptions);

			// The subscriptions above use the captured studie rather than this property, so
			// assigning it last does not affect them.
			Studie = studie;
		}
		#endregion

		#region Properties
		public Studie Studie { get; }

		public Koppeling Koppeling
		{
			get => koppeling;

			internal set
			{
				if (object.Equals(koppeling, value))
					return;

				koppeling = value;
				OnPropertyChanged(nameof(Koppeling));
			}
		}

		public string PeriodeOmschrijving
		{
			get => periodeOmschrijving;

			internal set
			{
				if (string.Equals(periodeOmschrijving, value, StringComparison.Ordinal))
					return;

				periodeOmschrijving = value;
				OnPropertyChanged(nameof(PeriodeOmschrijving));
			}
		}

		public Kolom Kolom
		{
			get => kolom;

			internal set
			{
				if (object.Equals(kolom, value))
					return;

				kolom = value;
				// HasKolom is derived from Kolom, so its change is raised as well.
				OnPropertyChanged(nameof(HasKolom));
				OnPropertyChanged(nameof(Kolom));
			}
		}

		public bool HasKolom => Kolom != null;
		#endregion

		#region Implementation of IDisposable
		public void Dispose() => subscriptions.Dispose();
		#endregion
	}
}
