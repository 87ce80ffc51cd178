 using System;

namespace Magister.Api.Model
{
    /// <summary>
    /// Zichtbare property in methode ophalen, naam niet te wijzigen.
    /// </summary>
    public class AanmeldingGroep
    {
        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public string Omschrijving { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int LocatieId { get; set; }

    }

    /// <summary>
    /// Zichtbare property in methode ophalen, naam niet te wijzigen.
    /// </summary>
    public class AanmeldingStudie
    {
        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public string Omschrijving { get; set; }
    }

    /// <summary>
    /// Zichtbare property in methode ophalen, naam niet te wijzigen.
    /// </summary>
    public class AanmeldingVak
    {
        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public string Afkorting { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public object Omschrijving { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int Volgnr { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int StudieVakId { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public int StudieId { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public bool Vrijstelling { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public bool HeeftOntheffing { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public string DocentCode { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public DateTime? BeginDatum { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public DateTime? EindDatum { get; set; }

        /// <summary>
        /// Zichtbare property in methode ophalen, naam niet te wijzigen.
        /// </summary>
        public bool HogerNiveau { get; set; }
    }
}
