namespace Magister.Api.Enum
{
    public enum MessageType
    {
        ObjectStateChanged = 0,
        Add = 1,
        Remove = 2,
        Update = 3,
        Replace = 4,
        Refresh = 5
    }
}
