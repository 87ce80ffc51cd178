/*
 * Merges one absence justification into a target detail view model by reading the original's
 * VerantwoordingType and setting the matching Has flag and Geoorloofd value on the target.
 * Repeated calls with the same target collect several types on one object, each with its own
 * Geoorloofd value.
 */
using Magister.Api.Enum;
using Magister.Core.ViewModels;

namespace Magister.Core.Mapper
{
    public class AfwezigheidTypeMapper
    {
        public static AfwezigheidDetailViewModel Map(AfwezigheidDetailViewModel customVerantwoording, AfwezigheidDetailViewModel originalVerantwoording)
        {
            // With no custom model, the original object itself becomes the target, so it is
            // changed in place and returned.
            if (customVerantwoording == null)
                customVerantwoording = originalVerantwoording;
            // Types not listed here leave the target unchanged and it is returned as it came in.
            // For example, an original of type ZI with Geoorloofd false sets HasZI to true and
            // ZIGeoorloofd to false, and all other flags stay as they were.
            switch (originalVerantwoording.VerantwoordingType)
            {
                case VerantwoordingType.AB:
                    customVerantwoording.HasAB = true;
                    customVerantwoording.ABGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case VerantwoordingType.TL:
                    customVerantwoording.HasTL = true;
                    customVerantwoording.TLGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case VerantwoordingType.ZI:
                    customVerantwoording.HasZI = true;
                    customVerantwoording.ZIGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case VerantwoordingType.UI:
                    customVerantwoording.HasUI = true;
                    customVerantwoording.UIGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case VerantwoordingType.VR:
                    customVerantwoording.HasVR = true;
                    customVerantwoording.VRGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case VerantwoordingType.MV:
                    customVerantwoording.HasMV = true;
                    customVerantwoording.MVGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
                case VerantwoordingType.HV:
                    customVerantwoording.HasHV = true;
                    customVerantwoording.HVGeoorloofd = originalVerantwoording.Geoorloofd;
                    break;
            }
            return customVerantwoording;
        }
    }
}
