namespace DravaRel.Models.Entities.Agenda.Verantwoordingen
{
    /// <summary>
    /// Extensiemethoden voor type <see cref="RedenType"/>.
    /// </summary>
	public static class RedenTypeExtension
	{
        /// <summary>
        /// Gets a value indicating if this instance of <see cref="RedenType"/> is selectable.
        /// </summary>
        public static bool IsSelectable(this RedenType redenType) =>
            redenType != RedenType.Present && redenType != RedenType.Ziek;
    }
}
