/*
 * Exposes a settable callback that receives the index of a tab.
 */
using System;

namespace DravaRel.ViewModels.Interfaces
{
    public interface ITabPageSetSelectedTabCallback
    {
        Action<int> InvokeSetSelectedTab { get; set; }
    }
}
