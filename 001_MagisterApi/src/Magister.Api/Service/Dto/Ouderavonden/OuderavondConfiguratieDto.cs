/*
 * Settings of one ouderavond, held in OuderavondDto.OuderavondConfiguratie; the flags, maxima and
 * Gespreksduur are plain values that this class never validates.
 */
namespace Magister.Api.Service.Dto.Ouderavonden
{
    internal class OuderavondConfiguratieDto
    {
        public int OuderavondId { get; set; }
        public bool DubbeleDuurToestaan { get; set; }
        public int MaximaalAantalGesprekKindPerOuder { get; set; }
        public int MaximaalAantalGesprekPersoneelPerOuder { get; set; }
        public bool TijdsWensToestaan { get; set; }
        public int Gespreksduur { get; set; }
        public bool DagdeelVoorkeurToestaan { get; set; }
    }
}
