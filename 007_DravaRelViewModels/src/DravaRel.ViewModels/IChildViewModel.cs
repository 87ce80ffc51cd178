/*
 * Declares observable initialization from Prism navigation parameters, plus an Unsubscribe method.
 */
using System;
using System.Reactive;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public interface IChildViewModel
    {
        IObservable<Unit> Initialize(INavigationParameters parameters);

        void Unsubscribe();
    }
}
