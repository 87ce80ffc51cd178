using System.Collections.Generic;
using DravaRel.Utils.Propertynotifier;
using DravaRel.Utils.Propertynotifier.PropertyNotifierWithType;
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
                if (Equals(this.Links, value)) return;
                this.links = value;
                this.NotifyChanged(x => x.Links);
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
                this.NotifyChanged(x => x.Datum);
            }
        }
    }
}
