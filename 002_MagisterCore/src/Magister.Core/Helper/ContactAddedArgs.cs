/*
 * Event arguments that carry the contact chosen when the event fires.
 */
using Magister.Api.Model;
using System;

namespace Magister.Core.Helper
{
    public class ContactAddedArgs : EventArgs
    {
        public Contact SelectedContact { get; set; }
    }
}
