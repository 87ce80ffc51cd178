namespace Magister.Api.Enum
{
    /// <summary>
    /// Three selection states, 0 to 2; NotSelected is the default.
    /// </summary>
    public enum SelectedState
    {
        NotSelected = 0,
        Selected = 1,
        Disabled = 2
    }
}
