/*
 * Integer codes for an indicator: None is 0, Higher 1, Lower 2.
 */
namespace Magister.Api.Service.Response
{
    public static class GemiddelderesultaatIndicator
    {
        public const int None = 0;
        public const int Higher = 1;
        public const int Lower = 2;
    }
}
