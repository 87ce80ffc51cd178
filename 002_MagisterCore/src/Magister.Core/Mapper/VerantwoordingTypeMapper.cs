/*
 * Folds one absence justification's type into a summary justification. It sets the matching Has
 * flag and copies Geoorloofd into that type's own field. When the same summary is passed in for
 * several originals, the flags build up, because each call touches only the fields of one type.
 */
using Magister.Api.Model;
using System;

namespace Magister.Core.Mapper
{
    public class VerantwoordingTypeMapper
    {
        public Verantwoording Map(Verantwoording originalVerantwoording, Verantwoording customVerantwoording)
        {
            // With no summary given, the original itself is changed and returned.
            if (customVerantwoording == null)
            {
                customVerantwoording = originalVerantwoording;
            }

            // Example: type ZiekIngemeld with Geoorloofd true sets HasZI and ZIGeoorloofd to true
            // and leaves the other six pairs as they were. A type outside these seven changes
            // nothing.
            switch (originalVerantwoording.VerantwoordingType)
            {
                case Api.Enum.VerantwoordingType.AfmeldenBijleerbedrijf:
                    customVerantwoording.HasAB = true;
                    customVerantwoording.ABGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case Api.Enum.VerantwoordingType.TelaatNaAfspraakBuiten:
                    customVerantwoording.HasTL = true;
                    customVerantwoording.TLGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case Api.Enum.VerantwoordingType.ZiekIngemeld:
                    customVerantwoording.HasZI = true;
                    customVerantwoording.ZIGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case Api.Enum.VerantwoordingType.UitschrijvingsIntake:
                    customVerantwoording.HasUI = true;
                    customVerantwoording.UIGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case Api.Enum.VerantwoordingType.VersnellingIntake:
                    customVerantwoording.HasVR = true;
                    customVerantwoording.VRGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case Api.Enum.VerantwoordingType.MaatschappelijkeStage:
                    customVerantwoording.HasMV = true;
                    customVerantwoording.MVGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case Api.Enum.VerantwoordingType.HuiswerkVerantwoorden:
                    customVerantwoording.HasHV = true;
                    customVerantwoording.HVGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
            }

            // The result is always the summary passed in or the original itself, never a new
            // object.
            return customVerantwoording;
        }
    }
}
