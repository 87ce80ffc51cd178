/*
 * Extension methods that copy API models into view models. A latest grade becomes its detail view,
 * an absence becomes its detail view with per-type flags, and a user account becomes an accounts
 * view.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Core.ViewModels;
using Magister.Core.ViewModels.Accounts;

namespace Magister.Core.Mapper
{
    public static class ViewModelMapper
    {
        public static LaatsteCijferDetailViewModel ToViewModel(this LaatsteCijfer model, bool IsVOStructuur)
        {
            // Values are copied field by field. The four grade states go into a nested
            // CijferStates object, and IsVOStructuur comes from the caller rather than from the
            // model.
            var viewModel = new LaatsteCijferDetailViewModel()
            {
                IsVOStructuur = IsVOStructuur,
                Waarde = model.Waarde,
                BehaaldOp = model.BehaaldOp,
                IngevoerdOp = model.IngevoerdOp,
                Omschrijving = model.Omschrijving,
                VakOmschrijving = model.VakOmschrijving,
                Weegfactor = model.Weegfactor,
                CijferStates = new CijferStates()
                {
                    IsVoldoende = model.IsVoldoende,
                    HeeftVrijstelling = model.HeeftVrijstelling,
                    TeltMee = model.TeltMee,
                    MoetInhalen = model.MoetInhalen,
                },

                ObjectState = model.ObjectState,
            };

            return viewModel;
        }

        public static AfwezigheidDetailViewModel ToViewModel(this Absentie model)
        {
            // At most one Has flag is true, namely the one matching VerantwoordingType, while all
            // seven Geoorloofd fields get the same model value whatever the type. For a
            // ZiekIngemeld absence with Geoorloofd false, HasZI is true, the other six flags are
            // false and every Geoorloofd field is false, so each Geoorloofd field should be read
            // together with its Has flag.
            return new AfwezigheidDetailViewModel()
            {
                ObjectState = model.ObjectState,

                Omschrijving = model.Omschrijving,
                Start = model.Start,
                Eind = model.Eind,
                Lesuur = model.Lesuur,
                LesuurTM = model.LesuurTM,

                VerantwoordingType = model.VerantwoordingType,
                Geoorloofd = model.Geoorloofd,

                AfspraakOnderwerp = model.AfspraakOnderwerp,
                AfspraakLokatie = model.AfspraakLokatie,

                HasAB = model.VerantwoordingType == VerantwoordingType.AfmeldenBijleerbedrijf,
                HasMV = model.VerantwoordingType == VerantwoordingType.MaatschappelijkeStage,
                HasHV = model.VerantwoordingType == VerantwoordingType.HuiswerkVerantwoorden,
                HasTL = model.VerantwoordingType == VerantwoordingType.TelaatNaAfspraakBuiten,
                HasUI = model.VerantwoordingType == VerantwoordingType.UitschrijvingsIntake,
                HasVR = model.VerantwoordingType == VerantwoordingType.VersnellingIntake,
                HasZI = model.VerantwoordingType == VerantwoordingType.ZiekIngemeld,

                ABGeoorloofd = model.Geoorloofd,
                MVGeoorloofd = model.Geoorloofd,
                HVGeoorloofd = model.Geoorloofd,
                TLGeoorloofd = model.Geoorloofd,
                UIGeoorloofd = model.Geoorloofd,
                VRGeoorloofd = model.Geoorloofd,
                ZIGeoorloofd = model.Geoorloofd,
            };
        }

        public static AccountsViewModel ToViewModel(this UserAccount userAccount)
        {
            // The second constructor argument is false here and true in ToKindViewModel; both pass
            // the same account otherwise.
            return new AccountsViewModel(userAccount, false);
        }

        public static AccountsViewModel ToKindViewModel(this UserAccount userAccount)
        {
            return new AccountsViewModel(userAccount, true);
        }
    }
}
