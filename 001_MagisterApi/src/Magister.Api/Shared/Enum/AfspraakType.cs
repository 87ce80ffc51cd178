namespace Magister.Api.Enum
{
    public enum AfspraakType
    {
        Onbekend = 0,
        Persoonlijk = 1,
        Algemeen = 2,
        Schoolbreed = 3,
        Stage = 4,
        Intake = 5,
        Roostervrij = 6,
        Kwt = 7,
        Standby = 8,
        Blokkade = 9,
        Overig = 10,
        BlokkadeLokaal = 11,
        BlokkadeKlas = 12,
        Les = 13,
        Studiehuis = 14,
        RoostervrijeStudie = 15,
        Planning = 16,
        Maatregelen = 101,
        Presenties = 102,
        ExamenRooster = 103
    }
}
