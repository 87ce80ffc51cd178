/*
 * Selection modes in order: NoSelection is 0 and the default, Single is 1 and Multi is 2.
 */
using System;

namespace DravaRel.Models.Entities
{
    public enum SelectionType
    {
        NoSelection,
        Single,
        Multi
    }
}
