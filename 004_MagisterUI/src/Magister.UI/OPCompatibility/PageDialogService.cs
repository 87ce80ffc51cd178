using System;
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.Interfaces;
using Prism.AppModel;
using Prism.Services;

namespace Magister.UI.OPCompatibility
{
    /// <summary>
    /// Implements Prism's IPageDialogService on top of Magister.Core's IDialogService. The two
    /// DisplayAlertAsync overloads that take no FlowDirection forward their arguments unchanged:
    /// the accept-and-cancel form goes to ShowDialogAsync and returns its bool, and the cancel-only
    /// form goes to ShowAlertAsync.
    /// </summary>
    public class PageDialogService: IPageDialogService
    {
        /// <summary>
        /// Dialog service that receives all alert calls. The constructor guarantees it is not null.
        /// </summary>
        private readonly IDialogService dialogService;

        public PageDialogService(IDialogService dialogService)
        {
            // Failing here, at construction time, makes a missing dependency show up when the
            // object is built.
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            throw new NotImplementedException();
        }

        public Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            throw new NotImplementedException();
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, FlowDirection flowDirection, params string[] otherButtons)
        {
            throw new NotImplementedException();
        }

        public Task DisplayActionSheetAsync(string title, FlowDirection flowDirection, params IActionSheetButton[] buttons)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            // The bool from ShowDialogAsync is passed back to the caller unchanged, with the
            // arguments kept in the same order.
            return await dialogService.ShowDialogAsync(title, message, acceptButton, cancelButton);
        }

        public async Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            // Completes when the underlying alert task completes and returns no value.
            await dialogService.ShowAlertAsync(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, FlowDirection flowDirection)
        {
            throw new NotImplementedException();
        }

        public Task DisplayAlertAsync(string title, string message, string cancelButton, FlowDirection flowDirection)
        {
            throw new NotImplementedException();
        }

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, KeyboardType keyboardType = KeyboardType.Default,
            string initialValue = "")
        {
            throw new NotImplementedException();
        }
    }
}
