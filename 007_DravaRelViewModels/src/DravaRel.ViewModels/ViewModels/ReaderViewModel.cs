/*
 * Modal viewer for a test's content. Initialize copies the content and title of a "toets"
 * navigation parameter into bindable properties, and the cancel command closes the modal page.
 * Without that parameter both properties stay unset, and initialization still completes at once.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Services;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using static DravaRel.ViewModels.Commands;

namespace DravaRel.ViewModels
{
    public class ReaderViewModel : ViewModelBase, IModalViewModel, IApplicationLifecycleAware
    {
        private string _inhoud;
        private string _title;

        public ReaderViewModel(IModel model, IServices services) : base(model, services)
        {
        }

        public string Inhoud
        {
            get => _inhoud;
            set
            {
                // The ordinal comparison skips the change notification when the same text is
                // assigned again.
                if (string.Equals(_inhoud, value, StringComparison.Ordinal)) return;
                _inhoud = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelClickCommand => GetLogCommand(Cancel, null, nameof(CancelClickCommand));

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("toets", out Toets toets))
            {
                // Content and title come from the same Toets object, so they always describe the
                // same test.
                Inhoud = toets.Inhoud;
                Title = toets.Titel;
            }
            return Observable.Return(Unit.Default);
        }

        public bool OnBackButtonPressed() => true;

        private async Task Cancel()
        {
            // Closes the page with a modal back navigation, which is how Cancel leaves the reader.
            await Services.UI.NavigationService.GoBackAsync(useModalNavigation: true, animated: true);
        }
    }
}
