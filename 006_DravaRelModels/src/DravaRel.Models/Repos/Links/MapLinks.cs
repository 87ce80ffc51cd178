using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Children links to subfolders; berichten links to the messages in this folder.
  /// </summary>
  [Serializable]
  public class MapLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup child folders of this folder.
    /// </summary>
    public string Children { get => this.Link<string>("children"); internal set => this.SetLink("children", value); }
    /// <summary>
    /// Gets or sets the uri to lookup the content of this folder.
    /// </summary>
    public string Berichten { get => this.Link<string>("berichten"); internal set => this.SetLink("berichten", value); }
  }
}
