/*
 * Bit flags for hints already shown; All is ~0, so every bit is set.
 */
using System;

namespace DravaRel.Models.Entities.Accounts
{
    [Flags]
    public enum HintTypesShown
    {
        None = 0,
        ToetsResultaten = 0x1,
        FirstTimeHere = 0x2,
        All = ~0
    }
}
