/*
 * PUT body for a device installation, written with the lowercase keys installationid, handle and
 * platform.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class DeviceInstallationPutDto
    {
        [JsonProperty("installationid")]
        public string InstallationId { get; set; }
        [JsonProperty("handle")]
        public string Handle { get; set; }
        [JsonProperty("platform")]
        public string Platform { get; set; }
    }
}
