using MimeTor.Util;
using System;
using SQLite;
using Xamarin.Forms;
using GALRERA.Util;

namespace MimeTor.Models
{
    // The Notification Model represents the Posting object in the Church Database
    public class Notification
    {
        [PrimaryKey]
        public int PageId { get; set; }

        public int MasterPageId { get; set; }

        public string Title { get; set; }

        public string Contents { get; set; }

        public string ContentLink { get; set; }

        public string ContentLinkLabel { get; set; }

        public int PublishStatus { get; set; }

        public int LanguageId { get; set; }

        public int GroupId { get; set; }

        public DateTime PublishDate { get; set; }

        public bool UseLocalTime { get; set; }

        public bool IsDelivered { get; set; }

        public string DisplayTitle  { get => Title;  }

        public string DisplayContentsStart { get => DisplayComponent(0); }

        public string DisplayLink
        {
            get
            {
                // ContentLink must not be null; a null link throws here rather than falling back
                // to an empty string.
                if (ContentLink.Length > 0)
                {
                    return ContentLink;
                }
                else
                {
                    return "";
                }
            }
        }

        public string DisplayLinkLabel
        {
            get
            {
                // Falls back to the raw link, so a button with no label shows the URL itself as
                // its text.
                if (ContentLinkLabel.Length > 0)
                {
                    return ContentLinkLabel;
                }
                else
                {
                    return ContentLink;
                }
            }
        }

        public string DisplayContentsEnd { get => DisplayComponent(1);  }

        /// <summary>
        /// Splits Contents on the literal "{0}" tag only when a link exists. For "Read {0} today",
        /// index 0 is "Read " and index 1 is " today".
        /// </summary>
        public string DisplayComponent(int n)
        {
            if (ContentLink.Length > 0)
            {
                string[] components = Contents.Split(new string[] { "{0}" }, StringSplitOptions.None);

                // An index past the last piece yields an empty string instead of throwing.
                if (components.Length > n) return components[n];

                // return an empty string if the component does not exist
                return "";
            }

            // If no replacement tag was found
            // return all contents if the first request
            // otherwise retun an empty string
            if (n == 0)
            {
                return Contents;
            }
            else
            {
                return "";
            }
        }

        public string LockScreenContentDisplay
        {
            get
            {
                // Puts the label into the tag without falling back to the link, so an empty label
                // leaves a gap in the lock-screen text.
                return Contents.Replace("{0}", ContentLinkLabel);
            }
        }

        public DateTime LocalPublishDate
        {
            get
            {
                // Stored dates not flagged as local are shifted into the launch time zone before
                // any comparison or display.
                if (UseLocalTime == false)
                {
                    return DateTimeUtil.Main.PublishDateBasedOnLaunchTimezone(PublishDate);
                }

                return PublishDate;                
            }
        }

        public string DisplayPublishDate
        {
            get => LocalPublishDate.ToLongDateString();
        }
        public bool IsNotificationPublished
        {
            get
            {
                var result = false;

                // Notifications should only be delivered 
                // if they are within the publishDate range
                // AND if they have been flagged as published
                if (PublishStatus == 3 && LocalPublishDate < DateTime.Now)
                {
                    result = true;
                }

                return result;
            }
        }

        public bool IsReadyToDeliver
        {

            get
            {
                // Notifications should only be delivered 
                // if they are within the publishDate range
                if (IsNotificationPublished == true)
                {
                    return true;                 
                }

                return false;

            }
           
        }
    }

    public class NotificationsViewed
    {
        /// <summary>
        /// One row per master page, so a page that is viewed again keeps its first row and can
        /// never hold two.
        /// </summary>
        [PrimaryKey]
        public int MasterPageId { get; set; }

        [NotNull]
        public DateTime DateCreated { get; set; } = DateTime.Now;
    }
}
