/*
 * A successful OData GET body is deserialized whole into this: Items, Count and NextPageLink.
 */
namespace Bradelin.Mobile.Core.Api.Contracts.Base
{
    public class GetODataResultContract<TEntity>: ResultContract where TEntity : class
    {
        public TEntity Items { get; set; }
        public int Count { get; set; }
        public string NextPageLink { get; set; }
    }
}
