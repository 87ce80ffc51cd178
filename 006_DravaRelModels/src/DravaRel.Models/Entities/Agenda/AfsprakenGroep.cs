/*
 * Groups the appointments of one day into a read-only observable collection. FromGroup connects to
 * a DynamicData group's cache and keeps the list sorted ascending by Begin. It stores the
 * subscription so that Dispose can end it. AfsprakenGroep wraps a collection supplied by the
 * caller and holds no subscription.
 */
namespace DravaRel.Models.Entities.Agenda
{
	using System;
	using System.Collections.ObjectModel;
	using System.Diagnostics;

	using DynamicData;
	using DynamicData.Binding;

	using DravaRel.Utils;

	public class AfsprakenGroep : DayGroepBase<Afspraak>
	{
		internal AfsprakenGroep(DateTime day, ObservableCollection<Afspraak> afspraken)
			: base(day, afspraken) { }
	}

	[DebuggerDisplay(@"(Groep {Day.ToShortDateString()} count: {Count})")]
	public class DayGroepBase<T> : ReadOnlyObservableCollection<T>, IDisposable
		where T : Afspraak
	{
		private IDisposable disposable;

		/// <summary>
		/// The caller's collection becomes both the read-only view and AfsprakenInternal, so
		/// changes to it show through the group.
		/// </summary>
		internal DayGroepBase(DateTime day, ObservableCollection<T> afspraken, IDisposable disposable = null)
			: base(afspraken)
		{
			this.disposable = disposable;
			Day = day;
			AfsprakenInternal = afspraken;
		}

		public DateTime Day { get; }

		internal ObservableCollection<T> AfsprakenInternal { get; }

		/// <summary>
		/// The Bind subscription keeps the list in step with the group's cache until the group is
		/// disposed.
		/// </summary>
		public static DayGroepBase<T> FromGroup(IGroup<T, int, DateTime> grouping)
		{
			var list = new ObservableCollectionExtended<T>();

			var disposable =
				grouping
					.Cache.Connect()
					.Sort(SortExpressionComparer<T>.Ascending(a => a.Begin))
					.Bind(list)
					.Subscribe();

			var group = new DayGroepBase<T>(grouping.Key, list, disposable);
			return group;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Setting the field to null after disposing makes a second Dispose call do
				// nothing.
				if (disposable != null)
				{
					disposable.Dispose();
					disposable = null;
				}
			}
		}
	}
}
