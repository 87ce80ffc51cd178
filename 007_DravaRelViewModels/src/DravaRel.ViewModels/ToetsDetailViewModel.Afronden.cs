/*
 * While Busy wraps it, FinalizeToets runs for Toets and, after its last value, SnackbarData is set
 * on the main thread with the finalized-test message and success styling.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;

namespace DravaRel.ViewModels
{
    public partial class ToetsDetailViewModel
    {
        private IObservable<Unit> OnAfrondenClicked() =>
            Busy(Model.Toetsen.FinalizeToets(Toets)
                .LastOrDefaultAsync()
                .DoOnMainThread(_ => SnackbarData = new SnackbarData(AppResources.TestFinalizedMessage, Icons.CheckCircle, Colors.SuccessDefault)));
    }
}
