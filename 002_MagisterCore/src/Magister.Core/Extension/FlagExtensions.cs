/*
 * Tests whether a ChangeFlags value shares any set bit with another enum value: 0b0110 & 0b0100 is
 * nonzero, so the result is true.
 */
using Magister.Api.Enum;
using System;

namespace Magister.Core.Extension
{
    public static class FlagExtensions
    {
        public static bool HasAnyFlag(this ChangeFlags value, System.Enum flags)
        {
            return (Convert.ToInt32(value) & Convert.ToInt32(flags)) != 0;
        }
    }
}
