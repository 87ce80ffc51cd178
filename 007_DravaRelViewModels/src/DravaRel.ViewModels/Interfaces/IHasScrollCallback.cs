/*
 * Exposes a settable callback that receives a single item of type T.
 */
using System;

namespace DravaRel.ViewModels.Interfaces
{
    public interface IHasScrollCallback<T>
    {
        Action<T> InvokeScrollAction { get; set; }
    }
}
