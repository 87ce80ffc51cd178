/*
 * Holds a child's display name, a fixed selection summary string and a command that awaits a
 * navigation delegate supplied by the caller.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondKindConfiguratieViewModel
    {
        private string kindNaam;

        public string KindSelectie { get; set; }

        /// <summary>
        /// NAAM - DOCENTEN/PERSONEEL
        /// </summary>
        public string KindNaam
        {
            get => kindNaam;
            // Uppercases the value and appends a fixed suffix, so "anna" becomes "ANNA -
            // DOCENTEN/PERSONEEL". A null value would throw here, which is why the constructor
            // substitutes "????".
            set => kindNaam = value.ToUpper() + " - DOCENTEN/PERSONEEL";
        }


        public OuderavondKindConfiguratieViewModel(string naam, Func<Task> navigationAction)
        {
            KindNaam = naam ?? "????";
            KindSelectie = "JvD(NE); Rtv(FR); + max. 1";

            // The delegate is only captured here. It is awaited each time the command executes.
            NavigateToOuderavondPersoneelSelectie = new Command(async () => await navigationAction());
        }

        private Command navigateToOuderavondPersoneelSelectie;

        public Command NavigateToOuderavondPersoneelSelectie
        {
            get => navigateToOuderavondPersoneelSelectie;
            set => navigateToOuderavondPersoneelSelectie = value;
        }

    }
}
