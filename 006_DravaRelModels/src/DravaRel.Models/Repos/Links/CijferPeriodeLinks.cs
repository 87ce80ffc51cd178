using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Cijfers and kolommen are separate relations of one cijferperiode.
  /// </summary>
  [Serializable]
  public class CijferPeriodeLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the cijfers for this cijferperiode.
    /// </summary>
    public string Cijfers { get => this.Link<string>("cijfers"); internal set => this.SetLink("cijfers", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the kolommen for this cijferperiode.
    /// </summary>
    public string Kolommen { get => this.Link<string>("kolommen"); internal set => this.SetLink("kolommen", value); }
  }
}
