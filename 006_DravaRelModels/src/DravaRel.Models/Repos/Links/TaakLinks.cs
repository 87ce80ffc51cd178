using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Read-only link from a task to its appointment.
  /// </summary>
  [Serializable]
  public class TaakLinks : SelfLinks {
    /// <summary>
    /// Gets the uri to lookup the "afspraak" that this task maps to.
    /// </summary>
    /// <value>The afspraak.</value>
    public string Afspraak { get => this.Link<string>("afspraak"); }
  }
}
