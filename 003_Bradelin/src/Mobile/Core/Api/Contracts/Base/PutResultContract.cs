/*
 * Holds a successful PUT body in Data, beside status and message.
 */
namespace Bradelin.Mobile.Core.Api.Contracts.Base
{
    public class PutResultContract<TEntity> : ResultContract where TEntity : class
    {
        public TEntity Data { get; set; }
    }
}
