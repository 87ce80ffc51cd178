/*
 * Gives observables and tasks a shared way to handle failures: either the log handler or the
 * default handler built by DefaultOnErrorAsync, which turns known exception types into dialogs or
 * an application reset. The Subscribe helpers deliver values to an optional onNext on the main
 * thread and send errors to a handler. The Catch helpers replace an error with a single Unit, so
 * downstream sees completion instead of failure. The Task helpers pass the same handlers to
 * HandleException.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Exceptions.ServiceExceptions;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using DravaRel.Utils;
using DravaRel.Utils.Http.ServiceExceptions;
using ReactiveUI;

namespace DravaRel.ViewModels.Extensions
{
    public static class ErrorExtensions
    {
        /// <summary>
        /// Values are ignored; because an error handler is supplied, an OnError from source goes to
        /// the log handler instead of being rethrown by Rx.
        /// </summary>
        public static IDisposable SubscribeLogOnError<T>(this IObservable<T> source) =>
            source.Subscribe(_ => { }, LogOnError());


        public static IDisposable SubscribeDefaultOnError<T>(this IObservable<T> source, IServices services)
        {
            // The handler is built once per subscription and captures services for every error
            // that subscription receives.
            var onError = DefaultOnErrorAsync(services);

            // ObserveOn moves both values and the error onto the main thread, so the dialogs the
            // handler opens start from there.
            return source.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => { }, async ex => await onError(ex));
        }

        public static IDisposable SubscribeDefaultOnError<T>(this IObservable<T> source, IServices services,
            Action<T> onNext)
        {
            var onError = DefaultOnErrorAsync(services);

            return source.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(onNext, async ex => await onError(ex));
        }

        /// <summary>
        /// onCompleted is not called when the source ends with an error, since Rx delivers only one
        /// of the two terminations.
        /// </summary>
        public static IDisposable SubscribeDefaultOnError<T>(this IObservable<T> source, IServices services,
            Action<T> onNext, Action onCompleted)
        {
            var onError = DefaultOnErrorAsync(services);

            return source.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(onNext, async ex => await onError(ex), onCompleted);
        }

        public static Task DefaultExceptionHandler(this Task task, IServices services) =>
            task.HandleException(DefaultOnErrorAsync(services));

        public static Task DefaultLogOnException(this Task task) => task.HandleException(LogOnError());

        /// <summary>
        /// Casting to Task reuses the non-generic HandleException; the task's result is not passed
        /// on.
        /// </summary>
        public static Task DefaultExceptionHandler<T>(this Task<T> task, IServices services) =>
            ((Task) task).HandleException(DefaultOnErrorAsync(services));

        public static IObservable<Unit> CatchDefaultOnError<T>(this IObservable<T> source, IServices services)
        {
            var onError = DefaultOnErrorAsync(services);

            // On error, the failed sequence is swapped for one that awaits the handler on the main
            // thread scheduler, then emits one Unit and completes.
            return source.ToUnit()
                .Catch((Exception ex) => Observable.FromAsync(() => onError(ex), RxApp.MainThreadScheduler));
        }

        public static IObservable<Unit> CatchLogOnError<T>(this IObservable<T> source)
        {
            return source.ToUnit()
                .Catch((Exception ex) =>
                {
                    // The error goes to the log handler and is replaced by a single Unit, so
                    // subscribers see one value followed by completion.
                    LogOnError().Invoke(ex);
                    return Observable.Return(Unit.Default);
                });
        }


        /// <summary>
        /// Checks run in order and the first match wins, so a type deriving from a later-checked
        /// type is handled by the earlier branch. Anything unmatched, including a null exception,
        /// gets the generic error alert.
        /// </summary>
        public static Func<Exception, Task> DefaultOnErrorAsync(this IServices services)
        {
            return async ex =>
            {
                if (ex is NoAccessToMagisterException)
                {
                    await services.UI.DialogService.DisplayAlertAsync(() => AppResources.Access,
                        () => AppResources.NoAccessMessage, () => AppResources.ButtonOk);

                    // The reset runs only when ClearModel returned a model; when it returns null,
                    // nothing further happens after the alert.
                    var removedModel = await services.Application.ClearModel();

                    if (removedModel != null)
                    {
                        await services.Application.ResetApplication();
                    }
                }
                else if (ex is UnauthorizedException)
                {
                    // Unlike the branch above, no dialog is shown before the model is cleared.
                    var removedModel = await services.Application.ClearModel();

                    if (removedModel != null)
                    {
                        await services.Application.ResetApplication();
                    }
                }
                else if (ex is NoInternetConnectionException)
                {
                    await services.UI.DialogService.ShowNoInternetDialog();
                }
                else
                {
                    await services.UI.DialogService.DisplayAlertAsync(() => AppResources.DialogErrorTitleDefault,
                        () => AppResources.DialogErrorMessageDefault, () => AppResources.ButtonOk);
                }
            };
        }

        /// <summary>
        /// Returns a new handler on each call; its body is empty, so exceptions given to it have no
        /// further effect.
        /// </summary>
        public static Action<Exception> LogOnError() =>
            ex =>
            {
            };
    }
}
