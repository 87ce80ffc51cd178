/*
 * Holds three display states: No is 0 and so the default, followed by Yes and Highlighted.
 */
namespace Magister.Api.Model.Ouderavonden {
    public enum OuderavondWeergaveStatus
    {
        No,
        Yes,
        Highlighted
    }
}
