/*
 * Shows grade periods as swipeable carousel pages, one list of grades per period. The page starts
 * with a single busy placeholder and then reacts to property-change notifications from the view
 * model named "RebuildUI", "SetCurrentPage" and "RefreshListviewBindings", which act as commands
 * rather than real property changes. RebuildUI swaps the placeholder for the period pages or a
 * no-data page. The two private lists are filled in step and hold, at the same index, each page's
 * list view and the period it shows, so that later rebinding can pair them up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Model;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Controls;
using Magister.UI.Converter;
using Magister.UI.Themes;
using DravaRel.Views.Controls;
using ActivityControl = Magister.UI.Controls.ActivityControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	[XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class CijferOverzichtPage : Base.PaginationCarouselPageBase<CijferOverzichtViewModel>, IMagisterPage
	{
		private CarouselPage page;
		private List<MagisterListView> listviews = new List<MagisterListView>();
		private List<CijferPeriode> cijferperiodes = new List<CijferPeriode>();
		public CijferOverzichtPage()
		{
			ViewModel = ViewModelLocator.CijferOverzichtViewModel;
			InitializeComponent();
			// The carousel that actually holds the pages is looked up by name inside the XAML
			// element. All page changes below go through this inner carousel.
			page = paginationCarouselPage.FindByName<CarouselPage>("paginationCarouselPage");
			// Placeholder page with a busy indicator in column 0, row 1. RebuildUI removes it as
			// child 0 once the real pages have been added.
			page.Children.Add(new ContentPage()
			{
				Padding = new Thickness(0, 20, 0, 0),
				Content = new Grid
				{
					RowSpacing = 0,
					RowDefinitions =
				{
					new RowDefinition
					{
						Height = new GridLength(42),
					},
					new RowDefinition
					{
						Height = new GridLength(1, GridUnitType.Star),
					},
					new RowDefinition
					{
						Height = new GridLength(1,GridUnitType.Auto),
					},
				},
					ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(1, GridUnitType.Star)
					}
				},
					Children =
				{
					{
					new ActivityControl()
					{
						InProgress = true,
						Transparency = .65,
						VerticalOptions = LayoutOptions.FillAndExpand,

					}, 0, 1, 1, 2 }
				}
				}
			});

			ViewModel.PropertyChanged += (sender, e) => {
				if (e.PropertyName.Equals("RebuildUI"))
				{
					RebuildUI();
				}
				if (e.PropertyName.Equals("SetCurrentPage"))
				{
					SetCurrentPage(ViewModel.ActieveCijferPeriode);
				}
				if (e.PropertyName.Equals("RefreshListviewBindings"))
				{
					RefreshListviewsBinding();
				}
			};

			// PageChanged passes a page index, which is used to select the matching child of the
			// inner carousel.
			PageChanged += (sender, e) =>
			{
				page.CurrentPage = page.Children[e];
			};
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			// Reports the shown page to the view model as its index in the inner carousel's
			// children.
			ViewModel.CurrentPage = page.Children.IndexOf(CurrentPage);
		}

		protected override void OnAppearing()
		{
			// Cleared before the base call runs its appearing logic.
			ViewModel.Forewardnav = false;
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		private void RebuildUI()
		{
			if (ViewModel.CijferPeriodes.Count > 0)
			{
				// Three or more children means the period pages are taken to be built already, so
				// only the page count and selection are updated. For example, a placeholder plus 4
				// periods makes 5 children, which becomes 4 after the placeholder is removed.
				if (page.Children.Count() < 3)
				{
					foreach (CijferPeriode cijferperiode in ViewModel.CijferPeriodes)
					{
						page.Children.Add(new ContentPage()
						{
							Padding = new Thickness(0, 20, 0, 0),
							Content = new Grid
							{
								RowSpacing=0,
								RowDefinitions =
								{
									new RowDefinition
									{
										Height = new GridLength(42),
									},
									new RowDefinition
									{
										Height = new GridLength(1, GridUnitType.Auto),
									},
									new RowDefinition
									{
										Height = new GridLength(1, GridUnitType.Star),
									},
									new RowDefinition
									{
										Height = new GridLength(1, GridUnitType.Auto),
									},
								},
								ColumnDefinitions =
								{
									new ColumnDefinition
									{
										Width = new GridLength(1, GridUnitType.Star)
									}
								},
								Children =
								{
									{
									new Label
									{
										Text = string.Format("Periode {0}", cijferperiode.Naam),
										FontSize = 16,
                                        FontAttributes = FontAttributes.Bold,
                                        TextColor = Styles.GetThemeColorFromString("DefaultLabelTextColor"),
										HorizontalTextAlignment = TextAlignment.Center,
										VerticalTextAlignment =TextAlignment.Center,
										AutomationId = "CijferPeriodeLabel",
									}, 0, 0 },
									{
									new BoxView
									{
										Style = (Style)Application.Current.Resources["MagisterHeaderSeparatorBoxView"],
									}, 0, 1 },
									{
									new MagisterListView(ListViewCachingStrategy.RecycleElement)
									{
										IsPullToRefreshEnabled = true,
										AutomationId = "CijfersListView",
									}.SetBinding(ListView.RefreshCommandProperty,"PullToRefreshCommand").
									  SetBinding(ListView.IsRefreshingProperty, "IsPulledToRefresh").
									  SetBinding(MagisterListView.ItemClickCommandProperty, "GotoCijferPerVakCommand").
									  SetBinding(ItemsView<Cell>.ItemsSourceProperty,
									  new Binding("Collection", BindingMode.Default,new CijferOverzichtConverter(), cijferperiode)).
									  InvokeUsing((MagisterListView listview) =>
									  {
											listview.ItemTemplate = new DataTemplate(() => {
												return new CijferOverzichtCell();
											});

											listview.IsVisible = true;
									  }), 0, 2 },
									{
									new ActivityControl
									{
										Transparency = .65,
										VerticalOptions = LayoutOptions.FillAndExpand,
									}.SetBinding(ActivityControl.InProgressProperty,"IsRefreshing"), 0, 1, 1, 3 },
									{
									new ConnectivityControl()
									{
									}.SetBinding(ConnectivityControl.IsConnectedProperty, "IsConnected").SetBinding(ConnectivityControl.MessageProperty, "LastSynchronizedDisplay"), 0, 3 }
								}
							}
						});
						// Child index 2 is the list view, because it is the third child added
						// above. Reordering the grid children would break this cast.
						listviews.Add((MagisterListView)((Grid)((ContentPage)page.Children.Last()).Content).Children[2]);
						cijferperiodes.Add(cijferperiode);
					}
					// Removes the placeholder or no-data page that was child 0 before these pages
					// were added.
					page.Children.Remove(page.Children[0]);
				}
				this.PageCount = this.Children.Count();
				SetCurrentPage(ViewModel.ActieveCijferPeriode);
			}
			else
			{
				page.Children.Add(new ContentPage()
				{
					Padding = new Thickness(0, 20, 0, 0),
					Content = new Controls.NoData()
				});
				// The no-data page replaces whatever page was first, normally the busy
				// placeholder.
				page.Children.Remove(page.Children[0]);
			}
		}
		private void SetCurrentPage(int cijferPeriodeIndex)
		{
			// Negative indexes, such as no active period, leave the selection unchanged.
			if (cijferPeriodeIndex < 0)
			{
				return;
			}
			// Raised only for the duration of the programmatic page switch and cleared again
			// afterwards.
			CurrentPageSetByUser = true;
			this.SelectedIndex = cijferPeriodeIndex;

			if (page.Children.Count <= cijferPeriodeIndex)
			{
				// When the index points past the existing pages, the pages are built first so the
				// lookup below has a child at that index.
				RebuildUI();
			}
			page.CurrentPage = page.Children[this.SelectedIndex];
			CurrentPageSetByUser = false;
			RefreshListviewsBinding();
		}
		private void RefreshListviewsBinding()
		{
			for (int x = 0; x < listviews.Count; x++)
			{
				// Removing and re-adding the binding makes the converter run again against the
				// current Collection for the period stored at the same index.
				listviews[x].RemoveBinding(ListView.ItemsSourceProperty);
				listviews[x].SetBinding(ItemsView<Cell>.ItemsSourceProperty,
									  new Binding("Collection", BindingMode.Default, new CijferOverzichtConverter(), cijferperiodes[x]));
			}
		}

		public async Task RefreshOnResume()
		{
			// Reloads the view model's data when the app resumes.
			await ViewModel.RefreshDataAsync();
		}
	}
}
