/*
 * Adds nothing to ToetsResultaatBase; the constructor hands the Toets, the shared koppeling cache
 * and the deelnemer straight to it.
 */
using DynamicData;
using DravaRel.Models.Entities.Cijfers;

namespace DravaRel.ViewModels
{
	public class ToetsResultaatViewModel : ToetsResultaatBase
	{
		public ToetsResultaatViewModel(Toets toets, IObservableCache<Koppeling, int> koppelingen, ToetsDeelnemer deelnemer) : base(toets, koppelingen, deelnemer)
		{
		}
	}
}
