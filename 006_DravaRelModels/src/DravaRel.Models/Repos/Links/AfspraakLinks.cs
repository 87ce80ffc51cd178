using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Properties without a setter can only be filled from incoming link data. Code outside this
  /// class cannot set them. Keys are case-sensitive, so "notitieDeelnemers" and
  /// "gerelateerdeAfspraken" must keep their casing.
  /// </summary>
  [Serializable]
  public class AfspraakLinks : SelfLinks {

    #region Read only properties

    /// <summary>
    /// Gets the uri to lookup deelnemers in this afspraak.
    /// </summary>
    /// <value>The deelnemers.</value>
    public string Deelnemers { get => this.Link<string>("deelnemers"); }

    /// <summary>
    /// Gets or sets the uri to lookup the taken for this afspraak.
    /// </summary>
    /// <value>The taken.</value>
    public string Taken { get => this.Link<string>("taken"); internal set => this.SetLink("taken", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the verantwoordingen for this Afspraak.
    /// </summary>
    /// <value>The verantwoordingen.</value>
    public string Verantwoordingen { get => this.Link<string>("verantwoordingen"); internal set => this.SetLink("verantwoordingen", value); }

    /// <summary>
    /// Gets the uri to lookup studiewijzers for this afspraak.
    /// </summary>
    /// <value>The studiewijzers.</value>
    public string Studiewijzers { get => this.Link<string>("studiewijzers"); }

    /// <summary>
    /// Gets the uri to lookup the Logboeknotities in this afspraak.
    /// </summary>
    /// <value>The notities.</value>
    public string Notities { get => this.Link<string>("notities"); }

    /// <summary>
    /// Gets the uri to lookup the deelnemers en de correspondeerede logboeknotities.
    /// </summary>
    /// <value>The notitie deelnemers.</value>
    public string NotitieDeelnemers { get => this.Link<string>("notitieDeelnemers"); }

    /// <summary>
    /// Gets the uri to lookup the verantwoordingen in this place.
    /// </summary>
    /// <value>The verantwoorden.</value>
    public string Verantwoorden { get => this.Link<string>("verantwoorden"); }
    /// <summary>
    /// Gets the uri to lookup the bijlagen that relate to this appointment.
    /// </summary>
    /// <value>The bijlagen.</value>
    public string Bijlagen { get => this.Link<string>("bijlagen"); }

    /// <summary>
    /// Gets the uri to take over the lesgegevens for this appointment.
    /// </summary>
    /// <value>The lesgegevens overnemen uri.</value>
    public string LesgegevensOvernemen { get => this.Link<string>("lesgegevensOvernemen"); }

    /// <summary>
    /// Gets or sets the uri to lookup the afspraken that are related to this one.
    /// </summary>
    /// <value>The gerelateerde afspraken.</value>
    public string GerelateerdeAfspraken { get => this.Link<string>("gerelateerdeAfspraken"); internal set => this.SetLink("gerelateerdeAfspraken", value); }
    /// <summary>
    /// "overnemen" is a separate key from "lesgegevensOvernemen"; each one reads its own link.
    /// </summary>
    public string Overnemen { get => this.Link<string>("overnemen"); internal set => this.SetLink("overnemen", value); }

    #endregion
  }
}
