/*
 * Describes the API: its host, its version as text and its numeric version parts.
 */
namespace Bradelin.Api.Models.DataTransfer
{
    public class ApiInformationDto
    {
        public string Host { get; set; }

        public string Version { get; set; }

        public int Major { get; set; }

        public int Minor { get; set; }

        public int Hotfix { get; set; }

        public int Build { get; set; }
    }
}
