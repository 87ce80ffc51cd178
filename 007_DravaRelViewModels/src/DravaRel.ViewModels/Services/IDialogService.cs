/*
 * Declares asynchronous alert and action-sheet calls whose texts arrive as string-returning
 * expression lambdas rather than plain strings; the two-button alert also takes message arguments
 * and yields a bool.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prism.Services;

namespace DravaRel.ViewModels.Services
{
    public interface IDialogService
    {
        Task DisplayAlertAsync(Expression<Func<string>> title, Expression<Func<string>> message,
            Expression<Func<string>> cancel);

        Task<bool> DisplayAlertAsync(Expression<Func<string>> title, Expression<Func<string>> message,
            Expression<Func<string>> accept, Expression<Func<string>> cancel, params object[] messageArgs);

        Task DisplayActionSheet(params IActionSheetButton[] buttons);
    }
}
