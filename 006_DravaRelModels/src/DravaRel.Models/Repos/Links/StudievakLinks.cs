using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Studie is read-only; kolommen can be set inside this assembly.
  /// </summary>
  [Serializable]
  public class StudievakLinks : SelfLinks {

    #region Read only Properties

    /// <summary>
    /// Gets the uri to lookup the study that covers this vak.
    /// </summary>
    /// <value>The studie</value>
    public string Studie { get => this.Link<string>("studie"); }
    #endregion

    /// <summary>
    /// Gets or sets the uri to lookup the cijferkolommen for this studievak.
    /// </summary>
    /// <value>The uri</value>
    public string Kolommen { get => this.Link<string>("kolommen"); internal set => this.SetLink("kolommen", value); }
  }
}
