/*
 * Describes a single grade read from JSON. CijferDto nests three smaller types: CijferPeriodeDto
 * for its period, CijferVakDto for its subject and CijferKolomDto for its column. Keys are bound
 * by JsonProperty, and several C# names differ from their keys, so change the attribute strings
 * only together with the JSON source.
 */
using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class CijferDto
    {
        /// <summary>
        /// The JSON key CijferId fills Id.
        /// </summary>
        [JsonProperty("CijferId")]
        public int Id { get; set; }
        [JsonProperty("CijferStr")]
        public string CijferStr { get; set; }
        [JsonProperty("IsVoldoende")]
        public bool IsVoldoende { get; set; }
        [JsonProperty("IngevoerdDoor")]
        public string IngevoerdDoor { get; set; }
        /// <summary>
        /// Nullable, so a grade without an entry date keeps null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("DatumIngevoerd")]
        public DateTime? DatumIngevoerd { get; set; }
        [JsonProperty("CijferPeriode")]
        public CijferPeriodeDto CijferPeriode { get; set; }
        [JsonProperty("Vak")]
        public CijferVakDto Vak { get; set; }
        [JsonProperty("Inhalen")]
        public bool Inhalen { get; set; }
        [JsonProperty("Vrijstelling")]
        public bool Vrijstelling { get; set; }
        [JsonProperty("TeltMee")]
        public bool TeltMee { get; set; }
        [JsonProperty("CijferKolom")]
        public CijferKolomDto CijferKolom { get; set; }
        [JsonProperty("CijferKolomIdEloOpdracht")]
        public int CijferKolomIdEloOpdracht { get; set; }
        /// <summary>
        /// The JSON key Docent fills the string Docentcode.
        /// </summary>
        [JsonProperty("Docent")]
        public string Docentcode { get; set; }
        [JsonProperty("VakOntheffing")]
        public bool VakOntheffing { get; set; }
        [JsonProperty("VakVrijstelling")]
        public bool VakVrijstelling { get; set; }
    }

    public class CijferKolomDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("KolomNaam")]
        public string KolomNaam { get; set; }
        /// <summary>
        /// KolomNummer and KolomVolgNummer are strings, so sorting them as text puts "10" before
        /// "2"; parse them first when numeric order matters.
        /// </summary>
        [JsonProperty("KolomNummer")]
        public string KolomNummer { get; set; }
        [JsonProperty("KolomVolgNummer")]
        public string KolomVolgNummer { get; set; }
        [JsonProperty("KolomKop")]
        public string KolomKop { get; set; }
        [JsonProperty("KolomOmschrijving")]
        public string KolomOmschrijving { get; set; }
        /// <summary>
        /// Fully qualified here, since this file does not import the enum namespace.
        /// </summary>
        [JsonProperty("KolomSoort")]
        public Magister.Api.Enum.KolomSoort KolomSoort { get; set; }
        [JsonProperty("IsHerkansingKolom")]
        public bool IsHerkansingKolom { get; set; }
        [JsonProperty("IsDocentKolom")]
        public bool IsDocentKolom { get; set; }
        [JsonProperty("HeeftOnderliggendeKolommen")]
        public bool HeeftOnderliggendeKolommen { get; set; }
        [JsonProperty("IsPTAKolom")]
        public bool IsPTAKolom { get; set; }
    }

    public class CijferPeriodeDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Naam")]
        public string Naam { get; set; }
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }
        [JsonProperty("VolgNummer")]
        public int VolgNummer { get; set; }
        /// <summary>
        /// Start and Einde are nullable, so a period may have no fixed bounds.
        /// </summary>
        [JsonProperty("Start")]
        public DateTime? Start { get; set; }
        [JsonProperty("Einde")]
        public DateTime? Einde { get; set; }
    }

    public class CijferVakDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Afkorting")]
        public string Afkorting { get; set; }
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }
        /// <summary>
        /// The JSON key Volgnr fills VolgNummer.
        /// </summary>
        [JsonProperty("Volgnr")]
        public int VolgNummer { get; set; }
    }

}
