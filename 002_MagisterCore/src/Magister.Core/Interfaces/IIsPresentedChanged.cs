/*
 * Declares a single event-handler-shaped method that takes a sender and EventArgs.
 */
using Magister.Core.Enums;
using System;

namespace Magister.Core.Interfaces
{
    public interface IIsPresentedChanged
    {
        void IsPresentedChanged(object sender, EventArgs e);
    }
}
