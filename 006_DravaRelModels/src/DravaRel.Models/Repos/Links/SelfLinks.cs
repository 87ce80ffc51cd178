using System;
using System.Collections.Generic;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Container to hold links. 
  /// </summary>
  [Serializable]
  public class SelfLinks : Dictionary<string, Link>, ICloneable {
    /// <summary>
    /// Gets or sets the link to self that identfies the instance of this type.
    /// </summary>
    /// <value>The self.</value>
    public string Self { get => this.Link<string>("self"); internal set => this.SetLink("self", value); }

    /// <summary>
    /// Clone the instance.
    /// </summary>
    /// <returns>The clone.</returns>
    public object Clone() {
      // Creates the runtime type, so a subclass clones as itself and keeps its typed properties.
      // Every subclass therefore needs a public parameterless constructor.
      var copy = Activator.CreateInstance(this.GetType()) as Dictionary<string, Link>;
      foreach (var kvp in this) {
        // Each Link is cloned, so changing the copy does not change the original.
        copy[kvp.Key] = (Link) kvp.Value.Clone();
      }

      return copy;
    }
  }
}
