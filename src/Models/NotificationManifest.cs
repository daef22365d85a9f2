/*
 * Describes manifests as a base URL plus a list of items, each with an id and a file hash;
 * NotifItem also serves as an SQLite table keyed by PageId.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace MimeTor.Models
{
    public class ContentManifest
    {
        public String BaseUrl { get; set; }
        public List<PostingItem> Postings { get; set; }
    }

    public class NotificationManifest
    {
        public String BaseUrl { get; set; }
        public List<NotifItem> Postings { get; set; }
    }

    public class NotifItem
    {
        [PrimaryKey]
        public int PageId { get; set; }
        public String FileHash { get; set; }
    }
}
