/*
 * Key-value row in the AppSettings table, keyed by its string Id.
 */
using SQLite;

namespace Bradelin.Mobile.Core.Storage.Models
{
    [Table("AppSettings")]
    public class AppSetting : IEntity
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Value { get; set; }
    }
}
