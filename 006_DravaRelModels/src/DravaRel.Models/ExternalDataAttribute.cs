using System;

namespace DravaRel.Models
{
    /// <summary>
    /// Defines if data was imported from an external source. Thereby it will be loaded once and can
    /// be skipped when copying from another instance of the same type.
    /// </summary>
    public class ExternalDataAttribute : Attribute { }
}
