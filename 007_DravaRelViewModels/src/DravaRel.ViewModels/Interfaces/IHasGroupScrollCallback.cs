/*
 * Exposes a settable callback that receives a group, an item and an animate flag.
 */
using System;

namespace DravaRel.ViewModels.Interfaces
{
    public interface IHasGroupScrollCallback<TGroup, TItem>
    {
        Action<(TGroup group, TItem afspraak, bool animated)> InvokeScrollAction { get; set; }
    }
}
