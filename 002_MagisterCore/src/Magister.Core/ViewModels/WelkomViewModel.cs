/*
 * Supplies the welcome carousel. Initialize fills ViewPagesCollection with four fixed pages, each
 * with a title, text, image and color. ContinueCommand replaces the main page with the AllAccounts
 * page.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class WelkomViewModel : BaseViewModel
    {
        #region Inner Classes

        /// <summary>
        /// Plain data for one carousel page: Image holds an image file name and Color a hex color
        /// string.
        /// </summary>
        public class WelkomCarousselView
        {
            public string Title { get; set; }
            public string Text { get; set; }

            public string Image { get; set; }

            public string Color { get; set; }
        }

        #endregion

        #region Properties

        public ObservableCollection<WelkomCarousselView> ViewPagesCollection
        {
            get => _viewPagesCollection;
            set
            {
                // Compares by reference through the getter and raises a change only when a
                // different collection is set.
                if (Equals(ViewPagesCollection, value))
                {
                    return;
                }

                _viewPagesCollection = value;
                OnPropertyChanged(nameof(ViewPagesCollection));
            }
        }

        #endregion

        #region Commands

        public Command ContinueCommand
        {
            get
            {
                // A new Command is built on each read; the true argument is passed unchanged to
                // SetMainPageAsync.
                return new Command(async () =>
                {
                    await NavigationService.SetMainPageAsync(Pages.AllAccounts, true);
                });
            }
        }

        #endregion

        #region Fields

        ObservableCollection<WelkomCarousselView> _viewPagesCollection;

        #endregion

        #region Constructors

        public WelkomViewModel()
        {
            PageTitle = "Welkom";
            // Created empty here so Initialize can add to it without a null check.
            ViewPagesCollection = new ObservableCollection<WelkomCarousselView>();
        }

        #endregion

        #region Magister.Core.ViewModels.Base overrides

        public override void Initialize(object parameter)
        {
            // Base runs first. Each call then appends four more pages, so a second call would
            // leave eight.
            base.Initialize(parameter);

            ViewPagesCollection.Add(new WelkomCarousselView
            {
                Title = "Agenda en huiswerk",
                Text =
                    "Altijd je planning bij de hand. Vandaag, volgende week én terug. Je huiswerk en roosterwijzigingen staan er ook in. Is je huiswerk klaar? Dan vink je het af. Handig!",
                Image = Device.Idiom == TargetIdiom.Phone ? "huiswerk.png" : "huiswerk_tablet.png",
                Color = "#CAE7B9"
            });

            ViewPagesCollection.Add(new WelkomCarousselView
            {
                Title = "Altijd up to date!",
                Text =
                    "Handige overzichten van al je behaalde cijfers en gemiddelden per vak. Zo weet je altijd precies hoe je ervoor staat!",
                Image = Device.Idiom == TargetIdiom.Phone ? "cijfers.png" : "cijfers_tablet.png",
                Color = "#F3DE8A"
            });

            ViewPagesCollection.Add(new WelkomCarousselView
            {
                Title = "Snel een berichtje sturen...",
                Text =
                    "Ook via de app kun je snel en gemakkelijk berichten sturen en ontvangen. Dus altijd en overal in contact met je klasgenoten en docenten.",
                Image = Device.Idiom == TargetIdiom.Phone ? "berichten.png" : "berichten_tablet.png",
                Color = "#EB9486"
            });

            // The last page is addressed to parents in the formal form, unlike the three pages
            // before it.
            ViewPagesCollection.Add(new WelkomCarousselView
            {
                Title = "Speciaal voor ouders!",
                Text =
                    "Wilt u de vorderingen van meerdere kinderen volgen? Switch makkelijk via het menu naar een ander account of kind. Ook als ze op een andere school zitten.",
                Image = Device.Idiom == TargetIdiom.Phone ? "ouders.png" : "ouders_tablet.png",
                Color = "#A379C9"
            });
        }

        #endregion
    }
}
