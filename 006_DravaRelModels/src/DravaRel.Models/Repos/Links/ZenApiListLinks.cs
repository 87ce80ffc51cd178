/*
 * Link set for API list responses; it adds nothing to the inherited self link.
 */
using System;

namespace DravaRel.Models.Repos.Links {
  [Serializable]
  public class ZenApiListLinks : SelfLinks {
  }
}
