/*
 * Plain data holder pairing a link target address with its relation type.
 */
namespace Magister.Api.Model.Common
{
    public class Link
    {
        public string Href { get; set; }
        public RelType Rel { get; set; }
    }
}
