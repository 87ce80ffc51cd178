/*
 * Dutch and English names share values: Geen, Default and None are 0, Afgerond and Done are 1,
 * Huiswerk, Normal and Planned are 2, and only Toets is 3.
 */
namespace Magister.Api.Model
{
	public enum HuiswerkState
	{
		Geen = 0,
		Afgerond = 1,
		Huiswerk = 2,
		Toets = 3,
		Default = 0,
		None = 0,
		Done = 1,
		Normal = 2,
		Planned = 2
	}
}
