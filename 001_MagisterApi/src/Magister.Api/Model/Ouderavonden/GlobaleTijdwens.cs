namespace Magister.Api.Model.Ouderavonden
{
	public enum GlobaleTijdwens
	{
		Geen,
		Vroeg,
		Laat
	}
}
