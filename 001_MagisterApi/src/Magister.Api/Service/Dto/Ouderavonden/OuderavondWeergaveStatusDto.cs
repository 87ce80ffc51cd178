namespace Magister.Api.Service.Dto.Ouderavonden
{
    /// <summary>
    /// In dit object staat aangegeven welke status een ouderavond heeft
    /// </summary>
    public class OuderavondWeergaveStatusDto
    {
        /// <summary>
        /// Kept as a plain int from the server. No mapping to an enum is made here.
        /// </summary>
        public int Status { get; set; }
    }
}
