namespace Bradelin.Mobile.Core.Storage
{
    /// <summary>
    /// Marks a class that is stored as a table row.
    /// </summary>
    public interface IEntity
    {
    }
}
