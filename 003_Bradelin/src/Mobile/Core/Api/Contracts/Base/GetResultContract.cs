/*
 * Holds a successful GET body in Data, beside the status fields.
 */
namespace Bradelin.Mobile.Core.Api.Contracts.Base
{
    public class GetResultContract<TEntity> : ResultContract where TEntity : class
    {
        public TEntity Data { get; set; }
    }
}
