using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Each property reads or writes one relation key. Lookups go through the dictionary's default
  /// comparer, which is case-sensitive, so each key must match the server's spelling exactly.
  /// Setters are internal, so only this assembly fills links.
  /// </summary>
  [Serializable]
  public class AanmeldingLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup vakken for this inschrijving.
    /// </summary>
    /// <value>The Uri to lookup vakken.</value>
    public string Vakken { get => this.Link<string>("vakken"); internal set => this.SetLink("vakken", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the perioden that are part of this "klas".
    /// </summary>
    /// <value>The uri to get the "perioden"</value>
    public string Perioden { get => this.Link<string>("perioden"); internal set => this.SetLink("perioden", value); }

    /// <summary>
    /// Gets or sets the uri to retrieve the Cijfers for this groep inschrijving.
    /// </summary>
    /// <value>The cijfers.</value>
    public string Cijfers { get => this.Link<string>("cijfers"); internal set => this.SetLink("cijfers", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the Mentoren for this klas.
    /// </summary>
    /// <value>The uri to get the mentor</value>
    public string Mentoren { get => this.Link<string>("mentoren"); internal set => this.SetLink("mentoren", value); }

    /// <summary>
    /// Gets or sets the uri to register the "tijdvak" for the exam in this inschrijving.
    /// </summary>
    /// <value>The uri to get the examenTijdvakKeuze</value>
      public string ExamenTijdvakKeuze { get => this.Link<string>("examenTijdvakKeuze"); internal set => this.SetLink("examenTijdvakKeuze", value); }

  }
}
