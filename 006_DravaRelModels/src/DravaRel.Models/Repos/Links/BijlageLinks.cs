using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Two separate keys: one for the full download and one for the thumbnail.
  /// </summary>
  [Serializable]
  public class BijlageLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to download this bijlage.
    /// </summary>
    public string Download { get => this.Link<string>("download"); internal set => this.SetLink("download", value); }
    /// <summary>
    /// Gets or sets the uri to lookup the thumbnail version of this bijlage.
    /// </summary>
    public string Thumb { get => this.Link<string>("thumb"); internal set => this.SetLink("thumb", value); }
  }
}
