/*
 * Holds two days for a sick report: Vandaag is 0 and so the default, and Morgen is 1.
 */
namespace Magister.Core.Enum
{
    public enum ZiekMeldenDag
    {
	    Vandaag,
	    Morgen
    }
}
