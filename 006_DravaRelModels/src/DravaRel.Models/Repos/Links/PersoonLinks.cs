using System;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;

namespace DravaRel.Models.Repos.Links {
  /// <summary>
  /// Relations a person can carry. Keys with a setter can be filled inside this assembly. Read-only
  /// keys such as afspraken, taken, lessen and kinderen can only come from received link data.
  /// Because keys are case-sensitive, "toetsBeoordelingen" and "ongelezenLogboekformulieren" must
  /// keep their casing. Renaming a key string breaks the lookup without any compile error.
  /// </summary>
  [Serializable]
  public class PersoonLinks : SelfLinks {
    /// <summary>
    /// Gets or sets the uri to lookup the personal photo.
    /// </summary>
    /// <value>The photo.</value>
    public string Foto {
      // Reads the "foto" key; what comes back when the key is absent depends on the Link
      // extension.
      get => this.Link<string>("foto");
      internal set => this.SetLink("foto", value);
    }

    /// <summary>
    /// Gets or sets the uri to lookup the home address.
    /// </summary>
    /// <value>The adress.</value>
    public string Adresgegevens { get => this.Link<string>("adresgegevens"); internal set => this.SetLink("adresgegevens", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the contact info.
    /// </summary>
    /// <value>The contact.</value>
    public string Contactgegevens { get => this.Link<string>("contactgegevens"); internal set => this.SetLink("contactgegevens", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the ouders.
    /// </summary>
    /// <value>The ouders.</value>
    public string Ouders { get => this.Link<string>("ouders"); internal set => this.SetLink("ouders", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the ToetsBeoordelingen.
    /// </summary>
    /// <value>The toetsen.</value>
    public string ToetsBeoordelingen { get => this.Link<string>("toetsBeoordelingen"); internal set => this.SetLink("toetsBeoordelingen", value); }

    /// <summary>
    /// Gets or sets the uri to lookup the aanmeldingen of this person.
    /// </summary>
    /// <value>The aanmeldingen.</value>
    public string Aanmeldingen { get => this.Link<string>("aanmeldingen"); internal set => this.SetLink("aanmeldingen", value); }

    /// <summary>
    /// Gets the uri to lookup afspraken for this person.
    /// </summary>
    /// <value>The afspraken.</value>
    public string Afspraken { get => this.Link<string>("afspraken"); }

    /// <summary>
    /// Gets the uri to lookup taken for this person.
    /// </summary>
    /// <value>The taken.</value>
    public string Taken { get => this.Link<string>("taken"); }

    /// <summary>
    /// Gets the uri to lookup lesson for this person.
    /// </summary>
    /// <value>The lessen.</value>
    public string Lessen { get => this.Link<string>("lessen"); }

    /// <summary>
    /// Gets the uri to lookup the opdrachten in this place.
    /// </summary>
    /// <value>The opdrachten.</value>
    public string Opdrachten { get => this.Link<string>("opdrachten"); }

    /// <summary>
    /// Gets the uri to lookup the toetsen in this place.
    /// </summary>
    /// <value>The toetsen.</value>
    public string Toetsen { get => this.Link<string>("toetsen"); }

    /// <summary>
    /// Gets the uri to lookup the mededeling in this place.
    /// </summary>
    /// <value>The mededelingen.</value>
    public string Mededelingen { get => this.Link<string>("mededelingen"); }

    /// <summary>
    /// Gets the uri to lookup the agendawijzigingen in this place.
    /// </summary>
    /// <value>The agendawijzigingen.</value>
    public string Agendawijzigingen { get => this.Link<string>("agendawijzigingen"); }

    /// <summary>
    /// Gets the uri to lookup the ongelezen logboekformulierinen in this place.
    /// </summary>
    /// <value>The ongelezen logboekformulieren.</value>
    public string OngelezenLogboekformulieren { get => this.Link<string>("ongelezenLogboekformulieren"); }

    /// <summary>
    /// Gets the uri to lookup the kinderen in this place.
    /// </summary>
    /// <value>The kinderen.</value>
    public string Kinderen { get => this.Link<string>("kinderen"); }
    /// <summary>
    /// Gets or sets the uri to lookup the terugkommaatregelen of this leerling.
    /// </summary>
    /// <value>The terugkommaatregelen.</value>
    public string Terugkommaatregelen { get => this.Link<string>("terugkommaatregelen"); internal set => this.SetLink("terugkommaatregelen", value); }

  }
}
