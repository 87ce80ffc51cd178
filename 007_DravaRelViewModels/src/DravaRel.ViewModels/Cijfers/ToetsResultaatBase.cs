/*
 * Base class for one participant's result on a test. It keeps Koppeling set to the link for the
 * participant's study, taken from a shared Koppeling cache keyed by int, and updates it on the
 * main thread. Dispose ends that subscription; the finalizer path releases nothing.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Utils;
using ReactiveUI;

namespace DravaRel.ViewModels
{
	public abstract class ToetsResultaatBase : ExtendedBindableObject, IDisposable
	{
		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Koppeling koppeling;

		private CompositeDisposable subscriptions = new CompositeDisposable();
		#endregion

		#region Constructors
		protected ToetsResultaatBase(Toets toets, DynamicData.IObservableCache<Koppeling, int> koppelingen, ToetsDeelnemer deelnemer)
		{
			// Deelnemer must be assigned before the query is built, because the filter reads
			// Deelnemer.Studie.
			Toets = toets;
			Deelnemer = deelnemer;
			var query = koppelingen.Connect(k => k.Studievak.Studie == Deelnemer.Studie)
				.SelectMany(updates => updates)
				.Select(c => c.Current);

			query
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(koppeling => Koppeling = koppeling)
					.DisposeWith(subscriptions);
		}

		~ToetsResultaatBase()
		{
			// Passing false skips the subscription cleanup, because it only runs on an explicit
			// Dispose.
			Dispose(false);
		}
		#endregion

		#region Properties
		public Toets Toets { get; }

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

		public ToetsDeelnemer Deelnemer { get; }
		#endregion

		#region Implementation of IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (subscriptions != null)
				{
					subscriptions.Dispose();
					// Setting the field to null makes any later Dispose call do nothing.
					subscriptions = null;
				}
			}
		}
		#endregion
	}
}
