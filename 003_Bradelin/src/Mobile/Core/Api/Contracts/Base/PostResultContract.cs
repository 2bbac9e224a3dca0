/*
 * Holds a successful POST body in Data, beside status and message.
 */
namespace Bradelin.Mobile.Core.Api.Contracts.Base
{
    public class PostResultContract<TEntity> : ResultContract where TEntity : class
    {
        public TEntity Data { get; set; }
    }
}
