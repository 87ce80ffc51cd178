using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Holds the link from a change record back to the appointment it changed.
  /// </summary>
  [Serializable]
  public class AfspraakWijzigingLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the afspraak that was changed.
    /// </summary>
    /// <value>The afspraak.</value>
    public string Afspraak { get => this.Link<string>("afspraak"); internal set => this.SetLink("afspraak", value); }
  }
}
