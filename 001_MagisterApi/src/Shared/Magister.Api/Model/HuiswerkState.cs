namespace Magister.Api.Model
{
	public enum HuiswerkState
	{
		Geen = 0,
		Afgerond = 1,
		Huiswerk = 2,
		Toets = 3
	}
}
