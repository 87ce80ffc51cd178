/*
 * Assignment attachment that adds links and an optional date to the base attachment, and raises a
 * property change notification only when the new value differs from the current one.
 */
using System.Collections.Generic;
using Magister.Api.Model.Base;
using Magister.Api.Model.Common;
using System;

namespace Magister.Api.Model.Opdrachten
{
    public class OpdrachtBijlage : BaseBijlageExtension
    {
        private List<Link> links;
        public List<Link> Links
        {
            get { return this.links; }
            set
            {
                // Equals on lists compares references, so assigning a new list with the same
                // contents still raises the notification.
                if (Equals(this.Links, value)) return;
                this.links = value;
                RaisePropertyChanged(nameof(Links));
            }
        }

        private DateTime? datum;
        public DateTime? Datum
        {
            get { return this.datum; }
            set
            {
                if (this.Datum == value) return;
                this.datum = value;
                RaisePropertyChanged(nameof(Datum));
            }
        }
    }
}
