namespace Magister.Api.Enum
{
    /// <summary>
    /// Four states, 0 to 3, with many aliases; for example, None, default_ and Saved equal Default,
    /// Dirty equals IsNew, and Removed equals IsDeleted.
    /// </summary>
    public enum ObjectState
    {
        Default = 0,
        IsNew = 1,
        IsChanged = 2,
        IsDeleted = 3,
        None = 0,
        default_ = 0,
        Saved = 0,
        New = 1,
        Dirty = 1,
        Changed = 2,
        Edited = 2,
        Unsaved = 2,
        Deleted = 3,
        Removed = 3
    }
}
