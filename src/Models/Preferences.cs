/*
 * Persists a refresh token as a SQLite row keyed by integer Id.
 */
using SQLite;

namespace MimeTor.Models
{
    public class Preferences: IDbTable
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string RefreshToken { get; set; }
    }
}
