/*
 * Wraps one test attempt's result for display. It watches a collection of grades, picks the grade
 * for which IsFor the given related test holds, and publishes it as Cijfer on the main thread,
 * next to that test's Volgnummer and an IsCurrent flag. The watch is held in Subscriptions until
 * Dispose ends it.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData.Binding;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using ReactiveUI;

namespace DravaRel.ViewModels
{
	public class KansResultaatViewModel : ExtendedBindableObject, IDisposable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Cijfer _cijfer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int? _volgnummer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isCurrent;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CompositeDisposable _subscriptions = new CompositeDisposable();

		public KansResultaatViewModel(ReadOnlyObservableCollection<Cijfer> beoordelingen, GerelateerdeToets gerelateerdeToets, bool isCurrent)
		{
			// The change set is keyed by each grade's hash code, and only grades matching
			// gerelateerdeToets pass the filter. Each resulting Cijfer is moved to the main thread
			// before assignment, so the property-change notifications reach bound views on that
			// thread.
			beoordelingen.ToObservableChangeSet(x => x.GetHashCode())
			             .FilterTakeFirst(b => b.IsFor(gerelateerdeToets))
			             .ObserveOn(RxApp.MainThreadScheduler)
			             .Subscribe((Cijfer c) => Cijfer = c)
			             .DisposeWith(Subscriptions);

			// Volgnummer and IsCurrent are set once here and do not follow later changes to
			// gerelateerdeToets.
			Volgnummer = gerelateerdeToets.Volgnummer;
			IsCurrent = isCurrent;
		}

		public Cijfer Cijfer
		{
			get => _cijfer;
			internal set
			{
				if (Equals(_cijfer, value)) return;
				_cijfer = value;
				OnPropertyChanged();
			}
		}
		public int? Volgnummer
		{
			get => _volgnummer;
			internal set
			{
				if (Volgnummer == value) return;
				_volgnummer = value;
				OnPropertyChanged();
			}
		}

		public bool IsCurrent
		{
			get => _isCurrent;
			internal set
			{
				if (IsCurrent == value) return;
				_isCurrent = value;
				OnPropertyChanged();
			}
		}

		internal CompositeDisposable Subscriptions
		{
			get => _subscriptions;
			private set
			{
				if (Equals(_subscriptions, value)) return;
				_subscriptions = value;
				OnPropertyChanged();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// A second call finds Subscriptions null and does nothing. Clearing it also raises a
			// change notification for Subscriptions.
			if (disposing && Subscriptions != null)
			{
				Subscriptions.Dispose();
				Subscriptions = null;
			}
		}
	}
}
