using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// The key "bovenliggendekolommen" is all lower case, unlike the camelCase keys elsewhere.
  /// Because lookup is case-sensitive, it must stay as it is.
  /// </summary>
  [Serializable]
  public class KolomLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the teksten for this cijferkolom. This has only a value for text columns, or format commentaar.
    /// </summary>
    public string Teksten { get => this.Link<string>("teksten"); internal set => this.SetLink("teksten", value); }
    /// <summary>
    /// Gets or sets the uri to lookup the overliggende kolommen op dezelfde periode als deze.
    /// </summary>
    public string BovenliggendeKolommen { get => this.Link<string>("bovenliggendekolommen"); internal set => this.SetLink("bovenliggendekolommen", value); }
  }
}
