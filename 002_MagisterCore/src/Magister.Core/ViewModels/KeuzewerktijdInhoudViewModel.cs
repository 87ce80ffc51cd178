/*
 * Detail view of a single KeuzewerktijdKeuze. Initialize stores the object passed on navigation as
 * SelectedObject, and every load method completes at once because nothing is fetched.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class KeuzewerktijdInhoudViewModel : ViewModelDetail<KeuzewerktijdKeuze>, IInitializable
    {
        #region Properties

        protected override string OriginId
        {
            get { return typeof(KeuzewerktijdInhoudViewModel).Name; }
        }
        #endregion

        #region Constructor

        public KeuzewerktijdInhoudViewModel()
        {
            PageTitle = ViewResourceStrings.DETAILS;
        }
        #endregion

        #region Data Handling

        public override Task RefreshDataAsync()
        {
            // There is nothing to reload; the view shows only what Initialize received.
            return Task.CompletedTask;
        }

        public override Task GetDataExternalAsync()
        {
            return Task.CompletedTask;
        }
        #endregion

        #region Handling

        public Task InitializeAsync(object parameter)
        {
            return Task.CompletedTask;
        }

        public void Initialize(object parameter)
        {
            // Anything other than a KeuzewerktijdKeuze, null included, throws ArgumentException
            // before SelectedObject is touched.
            if (!(parameter is KeuzewerktijdKeuze))
            {
                throw new ArgumentException();
            }
            SelectedObject = parameter as KeuzewerktijdKeuze;            
        }
        #endregion
    }
}
