namespace Magister.Api.Enum
{
    public enum Source
    {
        Internal = 0,
        External = 1,
        Empty = 2
    }
}
