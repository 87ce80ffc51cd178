namespace Magister.Api.Enum
{
    public enum ObjectState
    {
        Default = 0,
        IsNew = 1,
        IsChanged = 2,
        IsDeleted = 3
    }
}
