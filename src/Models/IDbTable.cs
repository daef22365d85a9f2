namespace MimeTor.Models
{
    /// <summary>
    /// Marks a model that is stored as a table of the content database.
    /// </summary>
    public interface IDbTable
    {
    }
}
