namespace Magister.Api.Enum
{
    public enum DisplayState
    {
        Default = 0,
        Hightlighted = 1,
        Deleted = 2
    }
}
