/*
 * Pairs a service id, the SQLite primary key, with a file hash.
 */
using System;
using SQLite;
namespace MimeTor.Models
{
    public class PostingItem
    {
        [PrimaryKey]
        public int ServiceId { get; set; }
        public String FileHash { get; set; }
    }
}
