/*
 * Manages a list of attachments (Bestand) received through the "bijlagen" navigation parameter.
 * Picking files uploads each new one and appends it to the list. Deleting removes an entry, and
 * removing the last entry runs the caller's callback and navigates back. Initialize must supply
 * Bestanden first, because the upload and delete paths use it without a null check. IsBusy
 * disables all three commands during an upload run.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Berichten;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace DravaRel.ViewModels
{
    public class BestandenViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback taken from the "onNavigateBack" parameter. It is invoked only when a deletion
        /// empties the list, just before navigating back.
        /// </summary>
        private Action onNavigateBack;

        /* Bindings */
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<Bestand> bestanden;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBusy;
        public BestandenViewModel(IModel model, IServices services) : base(model, services)
        {
        }

        /* Bindings */
        public ObservableCollection<Bestand> Bestanden
        {
            get => bestanden;
            private set
            {
                if (Equals(Bestanden, value))
                    return;

                bestanden = value;
                OnPropertyChanged(nameof(DeleteBestandCommand));
                OnPropertyChanged(nameof(Bestanden));
            }
        }
        public bool IsBusy
        {
            get => isBusy;
            internal set
            {
                if (isBusy == value)
                    return;

                // Re-raising the command properties makes bindings fetch fresh commands, whose
                // canExecute then sees the new IsBusy value.
                isBusy = value;

                /* Update all commands that could return false as result */
                OnPropertyChanged(nameof(DeleteBestandCommand));
                OnPropertyChanged(nameof(NewBestandCommand));
                OnPropertyChanged(nameof(CancelClickedCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public ICommand DeleteBestandCommand
        {
            get => Commands.GetLogCommand(
                execute: (Bestand bestand) => DeleteBestand(bestand),
                canExecute: (Bestand bestand) => !IsBusy,
                callerName: nameof(DeleteBestandCommand));
        }
        public ICommand NewBestandCommand
        {
            get => Commands.GetLogCommand(
                execute: async () => 
                {
                    await AddNewBestand();
                },
                canExecute: () => !IsBusy,
                callerName: nameof(NewBestandCommand));
        }
        public ICommand CancelClickedCommand
        {
            get => Commands.GetLogCommand(
                execute: async () =>
                {
                    await GoBack();
                },
                canExecute: () => !IsBusy,
                callerName: nameof(CancelClickedCommand));
        }

        private async Task AddNewBestand()
        {
            var result = await Services.FileSystem.PickMultipleFilesAsync();
            // Drops picked files whose name equals the Naam of an entry already in the list, using
            // an exact, case-sensitive string match. For example, with "a.pdf" listed, picking
            // "a.pdf" and "b.pdf" uploads only "b.pdf".
            result = result.Where(r => !Bestanden.Any(b => b.Naam == r.FileName));

            // IsBusy is raised only when at least one file is left to upload.
            if (result.Any())
            {
                IsBusy = true;

                foreach (var file in result)
                {
                    // Files upload one after another. A failure is passed to DefaultOnErrorAsync
                    // and the loop moves on, so one failed upload does not stop the rest.
                    try
                    {
                        await UploadFile(file);
                    }
                    catch (Exception ex)
                    {
                        await Services.DefaultOnErrorAsync()(ex);
                    }
                }

                IsBusy = false;
            }
        }
        private async Task UploadFile(FileResult file)
        {
            // A file with no full path is skipped without any message.
            if (!string.IsNullOrEmpty(file?.FullPath))
            {
                var fileInfo = Services.FileSystem.GetFileInfo(file.FullPath);
                var response = await Model.Berichten.UploadBestand(file);
                // The id and name come from the upload response, while the size and location come
                // from the local file.
                var bestand = new Bestand
                {
                    BestandId = response.Id,
                    Naam = response.Naam,
                    Grootte = fileInfo.Size,
                    Locatie = file.FullPath
                };

                Bestanden.Add(bestand);
            }
        }
        private Task DeleteBestand(Bestand bestand)
        {
            Bestanden.Remove(bestand);

            // Emptying the list closes the page, and the callback runs before GoBackAsync.
            if (!Bestanden.Any())
            {
                onNavigateBack?.Invoke();
                return Services.UI.NavigationService.GoBackAsync();
            }

            return Task.CompletedTask;
        }
        private async Task GoBack()
        {
            await Services.UI.NavigationService.GoBackAsync(animated: true);
        }

        public override IObservable<Unit> Initialize(Prism.Navigation.INavigationParameters parameters)
        {
            // Without "bijlagen", Bestanden stays null.
            if (parameters.TryGetValue("bijlagen", out ObservableCollection<Bestand> bijlagen))
            {
                Bestanden = bijlagen;
            }

            if (parameters.ContainsKey("onNavigateBack"))
            {
                parameters.TryGetValue("onNavigateBack", out onNavigateBack);
            }

            return Observable.Return(Unit.Default);
        }
    }
}
