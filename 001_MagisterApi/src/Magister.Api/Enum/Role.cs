namespace Magister.Api.Enum
{
    public enum Role
    {
        None = 0,
        Leerling = 1,
        /// <summary>
        /// Student shares this value, so a Role of 2 cannot show which of the two names was meant.
        /// </summary>
        Ouder = 2,
        Student = 2 // AfwezigheidViewModel: who may report the pupil sick ("Wilt u {kind} ziek melden"): the parent
    }
}
