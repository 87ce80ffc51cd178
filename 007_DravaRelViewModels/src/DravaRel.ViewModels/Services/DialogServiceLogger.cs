/*
 * IDialogService that turns resource-selector expressions into text through ITranslationService,
 * shows the result with Prism's IPageDialogService and reports each dialog to an optional logger.
 * Titles are logged with the name of the member that the expression points at, and confirmation
 * dialogs also log the user's answer.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DravaRel.Utils.Logging;
using Prism.Services;

namespace DravaRel.ViewModels.Services
{
    public class DialogServiceLogger : IDialogService
    {
        private readonly IPageDialogService pageDialogService;
        private readonly ITranslationService translationService;
        private readonly ILogger logger;

        public DialogServiceLogger(IPageDialogService pageDialogService, ITranslationService translationService,
            ILogger logger)
        {
            this.pageDialogService = pageDialogService ?? throw new ArgumentNullException(nameof(pageDialogService));
            this.translationService = translationService ?? throw new ArgumentNullException(nameof(translationService));
            // The logger may be null; every logging call uses ?. and is skipped in that case.
            this.logger = logger;
        }

        public Task DisplayAlertAsync(Expression<Func<string>> title, Expression<Func<string>> message,
            Expression<Func<string>> cancel)
        {
            var titel = Translate(title);
            // The title is logged before the alert is shown, so the event is recorded even if
            // showing it fails.
            Log(titel, title);

            return pageDialogService.DisplayAlertAsync(titel, Translate(message), Translate(cancel));
        }

        public async Task<bool> DisplayAlertAsync(Expression<Func<string>> title, Expression<Func<string>> message,
            Expression<Func<string>> accept, Expression<Func<string>> cancel, params object[] messageArgs)
        {
            var titel = Translate(title);
            var bericht = Translate(message);
            // Arguments are formatted into the translated text only when both exist; for example,
            // "{0} files" with 3 gives "3 files".
            if (bericht != null && messageArgs?.Length > 0)
            {
                bericht = string.Format(bericht, messageArgs);
            }
            Log(titel, title);

            var antwoord = await pageDialogService.DisplayAlertAsync(titel, bericht, Translate(accept), Translate(cancel));
            // The answer is logged as True or False once the user has chosen.
            logger?.TrackEvent("Dialog antwoord", new Dictionary<string, string> { { "titel", titel ?? "" }, { "antwoord", $"{antwoord}" } });

            return antwoord;
        }

        public Task DisplayActionSheet(params IActionSheetButton[] buttons)
        {
            logger?.TrackEvent("Actionsheet", new Dictionary<string, string> { { "opties", $"{buttons?.Length ?? 0}" } });

            // Null buttons become an empty array, logged as 0 options, and no title is passed.
            return pageDialogService.DisplayActionSheetAsync(null, buttons ?? new IActionSheetButton[0]);
        }

        private string Translate(Expression<Func<string>> resource) => translationService.Translate(resource);

        /// <summary>
        /// For () =&gt; Resources.X the body is a member access and X is logged as the resource;
        /// any other expression shape logs an empty resource.
        /// </summary>
        private void Log(string titel, Expression<Func<string>> title) =>
            logger?.TrackEvent("Dialog", new Dictionary<string, string>
            {
                { "titel", titel ?? "" },
                { "resource", (title?.Body as MemberExpression)?.Member.Name ?? "" }
            });
    }
}
