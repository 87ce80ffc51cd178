namespace Magister.Api.Model.Ouderavonden
{
	public enum OuderavondStatus
	{
		Uitgenodigd,
		Afgemeld,
		Ingeschreven,
		Geroosterd
	}
}
