using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Only the perioden relation beyond self.
  /// </summary>
  [Serializable]
  public class StudieLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the "perioden" (periods) that are part of this subject.
    /// </summary>
    /// <value>The perioden</value>
    public string Perioden { get => this.Link<string>("perioden"); internal set => this.SetLink("perioden", value); }
  }
}
