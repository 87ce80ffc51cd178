/*
 * Lists the current child's assignments, filtered by a status group picked from StatusFilterItems.
 * The complete list is kept in OngefilterdeOpdrachten, and Collection is rebuilt from it by
 * FillCollectionWithOpdrachten whenever the filter changes or new data is loaded. That method
 * filters by the group's enum name and then applies a sort chosen per filter. Initialize fills
 * from the provider's cache. InitializeAsync loads from the server through RefreshDataAsync when
 * ShouldRefresh allows it, and then resets WasModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Providers;
using Magister.Core.Enums;
using Magister.Core.Extension;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;

namespace Magister.Core.ViewModels.Opdrachten
{
	public class OpdrachtenViewModel : ViewModelCollection<Opdracht>, IInitializable
	{

		#region Constants

		private const int REFRESH_TIMEOUT = 5;
		/// <summary>
		/// This sentinel option matches every assignment in the filter and selects the combined
		/// sort order in SorteerOpdrachten.
		/// </summary>
		private const string StatusFilterOptieAlle = "Alle";

		#endregion

		#region Properties

		protected override string OriginId => nameof(OpdrachtenViewModel);

		/// <summary>
		/// Bevat de opdrachten van magister
		/// </summary>
		private List<Opdracht> OngefilterdeOpdrachten;
		private OpdrachtenProvider opdrachtenProvider;

		private string huidigeStatusFilter;
		public string HuidigeStatusFilter
		{
			get { return huidigeStatusFilter; }
			set
			{
				// The comparison is taken before assigning. The property change is always raised,
				// but the collection is rebuilt only for a different value, so re-selecting the
				// same filter does no work.
				var wasHuidigeStatusFilterChanged = huidigeStatusFilter != value;

				huidigeStatusFilter = value;
				RaisePropertyChanged(nameof(HuidigeStatusFilter));

				if (wasHuidigeStatusFilterChanged)
				{
					FillCollectionWithOpdrachten(huidigeStatusFilter);
				}
			}
		}

		private List<string> statusFilterItems;
		public List<string> StatusFilterItems
		{
			get { return statusFilterItems; }
			set
			{
				if (Equals(statusFilterItems, value)) return;
				statusFilterItems = value;
				RaisePropertyChanged(nameof(StatusFilterItems));
			}
		}
		#endregion


		#region Normals

		/// <summary>
		/// Opdracht ViewModel
		/// </summary>
		public OpdrachtenViewModel(OpdrachtenProvider opdrachtenProvider)
		{
			this.PageTitle = ViewResourceStrings.OPDRACHTEN;
			this.refreshTimeout = REFRESH_TIMEOUT;
			this.opdrachtenProvider = opdrachtenProvider ?? throw new ArgumentNullException(); ;
			// The list must exist before InitStatusFilter runs. Setting HuidigeStatusFilter there
			// changes it from null, which triggers FillCollectionWithOpdrachten, and that method
			// enumerates this list.
			OngefilterdeOpdrachten = new List<Opdracht>();
			InitStatusFilter();
		}

		public override async Task RefreshDataAsync()
		{
			if (ShouldRefresh())
			{
				await GetDataExternalAsync();
			}
			else {
				// When no refresh is due, only the empty-state flag is recomputed from what is
				// already shown.
				NoData = Collection.Count == 0;
			}
		}

		public override async Task GetDataExternalAsync()
		{
			ApiErrorResult aResult = await TryApiCall(async () =>
			{
				// Failures inside this lambda are not thrown to the caller; they come back in
				// aResult, which HandleApiErrorResult then processes.
				OngefilterdeOpdrachten = await opdrachtenProvider.GetOpdrachtenAsync(UserContextService.HuidigKindPersoonId, Source.Magister);
				FillCollectionWithOpdrachten(HuidigeStatusFilter);
				NoData = Collection.Count == 0;
			}, false);
			await HandleApiErrorResult(aResult);
		}

		private void FillCollectionWithOpdrachten(string statusFilter)
		{
			// A null or blank filter leaves Collection as it was; it is neither cleared nor
			// refilled.
			if (!string.IsNullOrWhiteSpace(statusFilter))
			{
				// Assignments are matched by comparing the enum name of their OpdrachtStatusGroep
				// to the filter string. The Alle option lets every assignment through.
				var opdrachtenFiltered = OngefilterdeOpdrachten.Where(x => x.OpdrachtStatusGroep.ToString() == statusFilter || statusFilter == StatusFilterOptieAlle);
				Collection.ReplaceRange(SorteerOpdrachten(opdrachtenFiltered, statusFilter));
				NoData = Collection.Count == 0;
			}
		}

		private void InitStatusFilter()
		{
			StatusFilterItems = new List<string>();
			StatusFilterItems.Add(StatusFilterOptieAlle);
			StatusFilterItems.Add(OpdrachtStatusGroep.ActieInleveren.ToString());
			StatusFilterItems.Add(OpdrachtStatusGroep.Ingeleverd.ToString());
			StatusFilterItems.Add(OpdrachtStatusGroep.Beoordeeld.ToString());
			StatusFilterItems.Add(OpdrachtStatusGroep.Verlopen.ToString());
			// Find returns the list entry equal to the ActieInleveren name, so that group is the
			// default filter. Because the backing field starts as null, this assignment fills the
			// collection immediately, from the still empty list.
			HuidigeStatusFilter = StatusFilterItems.Find(item => item == OpdrachtStatusGroep.ActieInleveren.ToString());
		}

		private IOrderedEnumerable<Opdracht> SorteerOpdrachten(IEnumerable<Opdracht> opdrachten, string statusFilter)
		{
			if (statusFilter == StatusFilterOptieAlle)
			{
				// Earliest deadline comes first. Among equal InleverenVoor values, the most
				// recently handed in comes first, then the most recently assessed.
				return opdrachten.OrderBy(item => item.InleverenVoor).ThenByDescending(item => item.IngeleverdOp).ThenByDescending(item => item.BeoordeeldOp);
			}
			// ingeleverd recent -> ouder
			else if (statusFilter == OpdrachtStatusGroep.Ingeleverd.ToString())
			{
				return opdrachten.OrderByDescending(item => item.IngeleverdOp);
			}
			// Beoordeeld recent -> ouder
			else if (statusFilter == OpdrachtStatusGroep.Beoordeeld.ToString())
			{
				return opdrachten.OrderByDescending(item => item.BeoordeeldOp);
			}
			// actief inleveren dichtsbij inleveren -> verder
			else if (statusFilter == OpdrachtStatusGroep.ActieInleveren.ToString())
			{
				return opdrachten.OrderBy(item => item.InleverenVoor);
			}
			// verlopen recent-> ouder
			else if (statusFilter == OpdrachtStatusGroep.Verlopen.ToString())
			{
				return opdrachten.OrderByDescending(item => item.InleverenVoor);
			}
			else
			{
				// A filter string that matches none of the known groups falls back to alphabetical
				// order by Titel.
				return opdrachten.OrderBy(item => item.Titel);
			}
		}

		#endregion

		#region Commands
		/// <summary>
		/// Command to view an opdracht's detail
		/// </summary>
		public Xamarin.Forms.Command GotoDetailCommand => new Xamarin.Forms.Command<Opdracht>(async parameter =>
																						{
																							// The selection is cleared before navigating, and
																							// only the assignment's Id is handed to the detail
																							// page as its parameter.
																							SelectedObject = null;
																							await navigationService.NavigateToPageAsync(Pages.Opdracht, parameter.Id, false);
																						});


		public async Task InitializeAsync(object parameter)
		{
			await RefreshDataAsync();
			WasModified = false;
		}

		public void Initialize(object parameter)
		{
			// The cached list replaces the unfiltered data, and the current filter and sort are
			// applied again.
			OngefilterdeOpdrachten = opdrachtenProvider.GetOpdrachtenFromCache();
			FillCollectionWithOpdrachten(HuidigeStatusFilter);
		}

		#endregion
	}
}
