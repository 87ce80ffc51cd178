using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Keys are case-sensitive, so "gerelateerdeBeoordelingen" must keep its casing. Herkansingen and
  /// gerelateerdeBeoordelingen are two separate relations.
  /// </summary>
  [Serializable]
  public class ToetsLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the correct toekenning met groep.
    /// </summary>
    /// <value>The koppelingen.</value>
    public string Koppelingen { get => this.Link<string>("koppelingen"); internal set => this.SetLink("koppelingen", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the personen that need to make this test.
    /// </summary>
    /// <value>The deelnemers.</value>
    public string Deelnemers { get => this.Link<string>("deelnemers"); internal set => this.SetLink("deelnemers", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the met-Afspraak that this object belongs.
    /// </summary>
    /// <value>The Afspraak in which this test is part of.</value>
      public string Afspraak { get => this.Link<string>("afspraak"); internal set => this.SetLink("afspraak", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the herkansingen of this toets.
    /// </summary>
    /// <value>The herkansingen.</value>
      public string Herkansingen { get => this.Link<string>("herkansingen"); internal set => this.SetLink("herkansingen", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the gerelateerde beoordelingen in het geval dit een herkansing is.
    /// </summary>
    /// <value>The gerelateerde beoordelingen.</value>
      public string GerelateerdeBeoordelingen { get => this.Link<string>("gerelateerdeBeoordelingen"); internal set => this.SetLink("gerelateerdeBeoordelingen", value); }

  }
}
