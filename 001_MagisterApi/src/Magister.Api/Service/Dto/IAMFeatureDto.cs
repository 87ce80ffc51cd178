/*
 * Three feature flags bound by property name, each left false when its key is absent.
 */
namespace Magister.Api.Service.Dto
{
    public class IAMFeatureDto
    {
        public bool Mdv { get; set; }
        public bool Iam { get; set; }
        public bool IamMobile { get; set; }
    }
}
