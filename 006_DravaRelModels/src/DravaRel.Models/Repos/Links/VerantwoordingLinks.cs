/*
 * Link set for a verantwoording; the Uri constructor stores only that Uri's path, without host or
 * query, as self.
 */
using System;
using DravaRel.Models.Entities;

namespace DravaRel.Models.Repos.Links {
  public class VerantwoordingLinks : SelfLinks {

    public VerantwoordingLinks() { }
    public VerantwoordingLinks(Uri selfLink) {
      this.Add("self", new Link { Href = selfLink.AbsolutePath });
    }
  }
}
