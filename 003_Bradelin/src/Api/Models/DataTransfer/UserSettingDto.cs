/*
 * A data transfer type that declares no properties.
 */
namespace Bradelin.Api.Models.DataTransfer
{
    public class UserSettingDto
    {
    }
}
