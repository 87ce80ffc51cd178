namespace Magister.Api.Interface
{
    /// <summary>
    /// Used to ignore the response content, but still examine the header.
    /// </summary>
    sealed class IgnoreResponseContent
    {
        /// <summary>
        /// Private so that Empty is the only instance and callers can compare against that one
        /// reference.
        /// </summary>
        private IgnoreResponseContent() { }

        /// <summary>
        /// Gets the singleton instance of <see cref="IgnoreResponseContent"/>.
        /// </summary>
        internal static readonly IgnoreResponseContent Empty = new IgnoreResponseContent();
    }
}
