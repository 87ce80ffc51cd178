/*
 * Represents one staff member a parent can choose for a child at a parents' evening. The
 * constructor copies the name, the subject and a teacher code cut to three characters. When a
 * matching earlier choice exists, with the same student id and staff id, it restores the selection
 * and the double-duration flag. It also classifies the row: Gespreksverzoeken when a matching
 * conversation request exists, otherwise Overige when there is no subject, otherwise Docenten.
 * PersoneelKeuze is rebuilt from the current values on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Model.Ouderavonden;
using Magister.Core.Enums;
using Magister.Core.ViewModels.Base;
using DravaRel.Utils;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class PersoneelKindViewModel : ExtendedBindableObject
    {

        public string PersoneelsLidNaam
        {
            get { return this.personeelsLidNaam; }
            set
            {
                if (this.personeelsLidNaam == value) return;
                this.personeelsLidNaam = value;
                OnPropertyChanged();
            }
        }

        public string VakOmschrijving
        {
            get { return this.vakOmschrijving; }
            set
            {
                if (vakOmschrijving == value) return;
                vakOmschrijving = value;
                // PersoneelKeuze includes the subject, so its listeners are told it changed too.
                OnPropertyChanged(nameof(PersoneelKeuze));
                OnPropertyChanged();
            }
        }

        public string DocentCode
        {
            get { return this.docentCode; }
            set
            {
                if (docentCode == value) return;
                docentCode = value;
                OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                // HeeftOpties depends on IsSelected, so it is re-announced along with it.
                OnPropertyChanged(nameof(HeeftOpties));
                OnPropertyChanged();
                RaisePropertyChanged(() => HeeftOpties);
            }
        }

        public bool IsDubbeleDuur
        {
            get { return isDubbeleDuur; }
            set
            {
                if (isDubbeleDuur == value) return;
                isDubbeleDuur = value;
                OnPropertyChanged(nameof(PersoneelKeuze));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Options appear only for a selected row on an evening that allows double duration. The
        /// allowance is readonly, so only IsSelected can change this value after construction.
        /// </summary>
        public bool HeeftOpties => IsSelected && isDubbeleDuurToegestaan;

        private string personeelsLidNaam;

        private string vakOmschrijving;

        private string docentCode;

        private bool isSelected;
        private bool isDubbeleDuur = false;
        private readonly int idPersoonLeerling;
        private readonly PersoneelsLid personeelsLid;
        private readonly bool isDubbeleDuurToegestaan;
        private OuderavondPersoneelKeuzeType personeelKeuzeType;

        public OuderavondPersoneelKeuzeType PersoneelKeuzeType
        {
            get { return personeelKeuzeType; }
            set
            {
                if (personeelKeuzeType == value) return;
                personeelKeuzeType = value;
                OnPropertyChanged();
            }
        }



        public Personeelkeuze PersoneelKeuze
        {
            get
            {
                // Every read creates a new Personeelkeuze from the stored staff member, the
                // current subject, the student id and the double-duration flag.
                return new Personeelkeuze(personeelsLid, VakOmschrijving, idPersoonLeerling, IsDubbeleDuur);
            }
        }

        public PersoneelKindViewModel(OuderavondPersoneel ouderavondPersoneel, bool isDubbeleDuurToegestaan, List<Personeelkeuze> gemaakteKeuzes = null, List<OuderavondGespreksverzoek> gespreksVerzoeken = null)
        {
            if (ouderavondPersoneel == null) throw new ArgumentNullException(nameof(ouderavondPersoneel));
            // This is assigned before the setters below run, so a HeeftOpties notification raised
            // by IsSelected already reads the final allowance.
            this.isDubbeleDuurToegestaan = isDubbeleDuurToegestaan;
            PersoneelsLidNaam = ouderavondPersoneel.Personeelslid.Naam;
            VakOmschrijving = ouderavondPersoneel.VakOmschrijving;
            // The code is cut to at most three characters: for example, "ABCDE" becomes "ABC",
            // while "AB" stays "AB".
            DocentCode = ouderavondPersoneel.Personeelslid.Docentcode.Substring(0, Math.Min(ouderavondPersoneel.Personeelslid.Docentcode.Length, 3));
            this.personeelsLid = ouderavondPersoneel.Personeelslid;
            this.idPersoonLeerling = ouderavondPersoneel.IdPersoonLeerling;
            // With no earlier choices passed, the null-conditional yields null and the row starts
            // unselected. A match needs both the student id and the staff id to agree.
            var gemaakteKeuzeConfiguratie = gemaakteKeuzes?.FirstOrDefault(keuze =>
                keuze.IdPersoonLeerling == ouderavondPersoneel.IdPersoonLeerling && keuze.Personeelslid.Id == ouderavondPersoneel.Personeelslid.Id);
            if (gemaakteKeuzeConfiguratie != null)
            {
                IsSelected = true;
                IsDubbeleDuur = gemaakteKeuzeConfiguratie.DubbeleDuur;
            }
            var gespreksverzoek = gespreksVerzoeken?.FirstOrDefault(verzoek => verzoek.IdPersoonLeerling == ouderavondPersoneel.IdPersoonLeerling && verzoek.Medewerker.Id == ouderavondPersoneel.Personeelslid.Id);
            // A conversation request takes priority over the subject check. A staff member with a
            // request counts as Gespreksverzoeken even when a subject is filled in; without one,
            // an empty subject gives Overige.
            PersoneelKeuzeType = gespreksverzoek != null
                ? OuderavondPersoneelKeuzeType.Gespreksverzoeken
                : string.IsNullOrEmpty(ouderavondPersoneel.VakOmschrijving)
                    ? OuderavondPersoneelKeuzeType.Overige
                    : OuderavondPersoneelKeuzeType.Docenten;

        }

    }
}
