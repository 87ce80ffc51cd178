using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Links for a bericht: its folder and its attachments.
  /// </summary>
  [Serializable]
  public class BerichtLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the "map" (folder) for this bericht.
    /// </summary>
    public string Map { get => this.Link<string>("map"); internal set => this.SetLink("map", value); }
    /// <summary>
    /// Gets or sets the uri to lookup all attachmens (bijlagen) for this bericht.
    /// </summary>
    public string Bijlagen { get => this.Link<string>("bijlagen"); internal set => this.SetLink("bijlagen", value); }
  }
}
