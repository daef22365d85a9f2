/*
 * Models a scheduled service row stored in SQLite and derives everything the app shows for it,
 * from titles, dates and icons to a complete HTML page. ServiceTypeId picks the branch almost
 * everywhere: 0 is a tape service, 1 prayer, 2 communion, and anything else a generic event.
 * Properties marked Ignore are filled in memory by callers (audio files, earlier services, search
 * snippets) and feed the HTML builders. LetterHtml pulls the other display properties together
 * through StaticAssets templates, and UpcomingServiceEndDate decides whether registration prompts
 * still appear.
 */
using MimeTor.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Newtonsoft.Json;
using Xamarin.Forms;
using GALRERA.Util;

namespace MimeTor.Models
{
    // The Service model is the "Tape Date"
    public class Service
    {
        /// <summary>
        /// Primary key; also embedded in the in-app navigation and audio commands built below.
        /// </summary>
        [PrimaryKey]
        public int ServiceId { get; set; }

        public DateTime ServiceDate { get; set; }
        
        public int PageId { get; set; }

        public string PageGuid { get; set; }

        public int ServiceOrder { get; set; }
        
        public string TimeOfDay { get; set; }

        public string TapeDate { get; set; }

        public string TapeTitle { get; set; }

        /// <summary>
        /// Total service length in milliseconds, used both for the displayed duration and to
        /// compute when a tape service ends.
        /// </summary>
        public int TapeMilliseconds { get; set; }

        public string Letter { get; set; }

        public string HtmlFreeLetter { get; set; }

        public int? LetterPublishStatus { get; set; }

        public DateTime? LetterPublishDate { get; set; }

        public string Location { get; set; }

        public bool Communion { get; set; }

        // These fields will be used for events
        public string ServiceGuid { get; set; }

        public int ServiceTypeId { get; set; }

        public int SermonType { get; set; }

        public int ServicePublishStatus { get; set; }

        public DateTime ServicePublishDate { get; set; }

        public int? EventId { get; set; }

        public string EventTitle { get; set; }

        public string EventSummary { get; set; }

        public DateTime? EventStartTime { get; set; }

        public DateTime? EventEndTime { get; set; }

        public int? EventPublishStatus { get; set; }

        /// <summary>
        /// Not stored; when true, EventRegistrationHtml leaves out the sign-in button even for an
        /// upcoming service.
        /// </summary>
        [Ignore]
        public bool HideRegistrationButton { get; set; }

        /// <summary>
        /// Not stored; filled by callers and rendered by AudioPlayerItems, which also writes this
        /// service's tape title into each item.
        /// </summary>
        [Ignore]
        public List<TabernacleAudio> AudioFiles { get; set; }

        /// <summary>
        /// Not stored; rendered by PreviousServicesListHtml, where null and an empty list both
        /// produce the empty-list message.
        /// </summary>
        [Ignore]
        public List<Service> PreviousServices { get; set; }

        /// <summary>
        /// Search snippet. When it is null or empty, the display falls back to TapeDate in upper
        /// case, so TapeDate must then be non-null.
        /// </summary>
        [Ignore]
        public string TapeDateSnippet { get; set; }

        [Ignore]
        public string TapeDateSnippetDisplay
        {
            get
            {
                if (!string.IsNullOrEmpty(TapeDateSnippet))
                {
                    return TapeDateSnippet;
                }

                return TapeDate.ToUpper();
            }
        }


        /// <summary>
        /// Same fallback pattern for the title: an empty snippet shows the full TapeTitle.
        /// </summary>
        [Ignore]
        public string TapeTitleSnippet { get; set; }

        [Ignore]
        public string TapeTitleSnippetDisplay
        {
            get
            {
                if (!string.IsNullOrEmpty(TapeTitleSnippet))
                {
                    return TapeTitleSnippet;
                }

                return TapeTitle;
            }
        }

        [Ignore]
        public string LetterTextSnippet { get; set; }

        [Ignore]
        public string LetterTextSnippetDisplay
        {
            get
            {
                if (!string.IsNullOrEmpty( LetterTextSnippet))
                {
                    return LetterTextSnippet;
                }

                return FirstParagraphFromLetter;
            }
        }

        [Ignore]
        public string AdditionalSearchResultsCount { get; set; }

        /// <summary>
        /// Adds 10 units above and below the snippet when there is text, and only 5 on top when
        /// there is none.
        /// </summary>
        public Thickness LetterTextSnippetMargin
        {
            get
            {
                if (LetterTextSnippetDisplay.Length > 0)
                {
                    return new Thickness(0, 10, 0, 10);
                }
                else 
                {
                    return new Thickness(0, 5, 0, 0);
                }
            }
        } 
        

        public string FirstParagraphFromLetter
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Icon for upcoming lists. Tape services choose by Location (HOME, compared
        /// case-insensitively), and prayer and communion have their own names. Any other type falls
        /// back to the bell icon rather than nothing. Location must be non-null for type 0.
        /// </summary>
        public string ServiceTypeIconUpcoming
        {
            get
            {
                switch (ServiceTypeId)
                {
                    // Tape Service
                    case 0:

                        if (Location.ToUpper() == "HOME")
                        {
                            return StaticAssets.Main.ImageForPlatformAndTheme("IconHomeBlue.png", "IconHomeBlue.png", "ic_home_blue", "ic_home_blue");
                        }
                        else
                        {
                            return StaticAssets.Main.ImageForPlatformAndTheme("IconChurchBlue.png", "IconChurchBlue.png", "ic_church_blue", "ic_church_blue");
                        }
                    // Cottage Prayer
                    case 1:
                        return StaticAssets.Main.ImageForPlatformAndTheme("IconPrayerBlue.png", "IconPrayerBlue.png", "ic_prayer_blue", "ic_prayer_blue");

                    case 2:
                        return StaticAssets.Main.ImageForPlatformAndTheme("IconCommunionBlue.png", "IconCommunionBlue.png", "ic_communion_blue", "ic_communion_blue");
                    default:
                        return StaticAssets.Main.ImageForPlatformAndTheme("IconBellSolid.png", "IconBellSolid.png", "ic_bell_solid", "ic_bell_solid");
                }
            }
        }

        /// <summary>
        /// Same mapping as ServiceTypeIconUpcoming, with four distinct asset names per case, but an
        /// unknown type yields an empty string.
        /// </summary>
        public string ServiceTypeIcon
        {
            get
            {
                switch (ServiceTypeId)
                {
                    // Tape Service
                    case 0:

                        if (Location.ToUpper() == "HOME")
                        {
                            return StaticAssets.Main.ImageForPlatformAndTheme("IconHome.png","IconHomeWhite.png","ic_home", "ic_home_white");
                        }
                        else
                        {
                            return StaticAssets.Main.ImageForPlatformAndTheme("IconChurch.png", "IconChurchWhite.png", "ic_church", "ic_church_white");
                        }
                    // Cottage Prayer
                    case 1:
                        return StaticAssets.Main.ImageForPlatformAndTheme("IconPrayer.png", "IconPrayerWhite.png", "ic_prayer", "ic_prayer_white");

                    case 2:
                        return StaticAssets.Main.ImageForPlatformAndTheme("IconCommunion.png", "IconCommunionWhite.png", "ic_communion", "ic_communion_white");
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Future services show the icon at full opacity; past ones are dimmed to 0.3.
        /// </summary>
        public double ServiceTypeIconOpacity  
        {
            get
            {
                return (this.ServiceDate > DateTime.Now ? 1.0 : .3);
            }
        }


        /// <summary>
        /// Fallback title used whenever EventTitle is null for a non-tape service.
        /// </summary>
        public string DefaultServiceTypeTitle
        {
            get
            {
                switch (ServiceTypeId)
                {
                    // Tape Service
                    case 0:
                        return "Tape Service";
                        
                    // Cottage Prayer
                    case 1:
                        return "Prayer Service";

                    case 2:
                        return "Communion";
                    default:
                        return "Event";
                }
            }
        }
        
        /// <summary>
        /// Tape services show TapeTitle; others show EventTitle, or the default type title when it
        /// is null.
        /// </summary>
        public string DisplayTitle
        {
            get
            {
                if (ServiceTypeId == 0)
                {
                    return TapeTitle;
                }
                else
                {
                    return EventTitle != null ? EventTitle : DefaultServiceTypeTitle;
                }
            }
        }

        /// <summary>
        /// For tape services only the date part is upper-cased: TapeDate "abc" and title "Faith"
        /// give "ABC Faith". Other types upper-case the whole event or default title.
        /// </summary>
        public string DisplayTitleUpper
        {
            get
            {
                if (ServiceTypeId == 0)
                {
                    return TapeDate.ToUpper() + " " + TapeTitle;
                }
                else
                {
                    return EventTitle != null ? EventTitle.ToUpper() : DefaultServiceTypeTitle.ToUpper();
                }
            }
        }

        /// <summary>
        /// Search-result variant of DisplayTitle that prefers the snippet fields for tape services.
        /// </summary>
        public string SearchResultTapeTitle
        {
            get
            {
                if (ServiceTypeId == 0)
                {
                    return TapeDateSnippetDisplay + " " + TapeTitleSnippetDisplay;
                }
                else
                {
                    return EventTitle != null ? EventTitle : DefaultServiceTypeTitle;
                }
            }
        }

        /// <summary>
        /// Upcoming services get the accent colour; past ones get a grey whose shade depends on
        /// dark mode.
        /// </summary>
        public string DisplayTextColor
        {
            get
            {
                if (ServiceDate > DateTime.Now)
                {
                    return "#a2ddef";
                }
                else if (DeviceSystem.Main.IsDarkMode)
                {
                    return "#aaa";
                }
                else
                {
                    return "#999";
                }
            }
        }

        /// <summary>
        /// Tape services show the single ServiceDate time; other types show the event start-to-end
        /// range.
        /// </summary>
        public string DisplayDateAndTime
        {
            get
            {
                if (ServiceTypeId == 0)
                {
                    return this.DisplayDate + " " + this.DisplayTime;
                }
                else
                {
                    return this.DisplayDate + " " + this.DisplayEventTime;
                }
                
            }
        }

        /// <summary>
        /// Upper-cased abbreviated weekday, then the full month name, unpadded day and four-digit
        /// year, formatted in the current culture.
        /// </summary>
        public string DisplayDate
        {
            get
            {
                return ServiceDate.ToString("ddd").ToUpper() + " " + ServiceDate.ToString("MMMM d, yyyy");
            }
        }

        public string DisplayTime
        {
            get
            {
                return ServiceDate.ToShortTimeString();
            }
        }

        /// <summary>
        /// Either bound may be null and is then left blank, giving for example "7:00 PM - " when
        /// only the start is known.
        /// </summary>
        public string DisplayEventTime
        {
            get
            {
                return (EventStartTime?.ToShortTimeString() ?? "") + " - " + (EventEndTime?.ToShortTimeString() ?? "");
            }
            
        }

        /// <summary>
        /// Tape services add the upper-cased location after the time; events show only their time
        /// range.
        /// </summary>
        public string DisplayTimeAndLocation
        {
            get
            {
                if (ServiceTypeId == 0)
                {
                    return DisplayTime + " - " + Location.ToUpper();
                }
                else
                {
                    return DisplayEventTime;
                }
                
            }
        }

        /// <summary>
        /// Converts TapeMilliseconds to hours and minutes: 5,400,000 ms gives "1hr 30min". Non-tape
        /// services get an empty string.
        /// </summary>
        public string DisplaySermonLength
        {
            get
            {
                if (ServiceTypeId == 0)
                {
                    TimeSpan ts = TimeSpan.FromMilliseconds(TapeMilliseconds);
                    return String.Format("{0}hr {1}min", ts.Hours, ts.Minutes);
                }
                return "";
            }
        }

        /// <summary>
        /// On iOS a custom-scheme link is built and elsewhere a web address; both end in the
        /// upper-cased TapeDate.
        /// </summary>
        public string TableSermonUrl
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return "thetable://" + TapeDate.ToUpper();
                }
                else
                {
                    return "https://table.example/#/en/sermon/" + TapeDate.ToUpper();
                }
            }
        }

        public string DisplayEventSummary
        {
            // Normalises line feeds to the platform newline; a null summary becomes an empty
            // string.
            get => EventSummary?.Replace("\n", Environment.NewLine) ?? "";
        }

        /// <summary>
        /// Only prayer and communion services that have not yet ended show the registration prompt;
        /// tape and other types never do.
        /// </summary>
        public string PrayerServiceVacancyStatusText
        {

            get
            {
                if (UpcomingServiceEndDate > DateTimeUtil.Main.GetJeffTime()) // Future Service
                {
                    switch (ServiceTypeId)
                    {
                        // Tape Service
                        case 0:
                            return "";

                        // Cottage Prayer and Communion
                        case 1:
                        case 2:
                            return "Click Here To Register";

                        default:
                            return "";

                    }
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// YFYC locations get a map link and every other location the general site; Location must
        /// be non-null.
        /// </summary>
        public string DirectionsLink {

            get
            {
                if (Location.ToUpper() == "YFYC")
                {
                    return "https://www.google.com/maps?ll=38.37747922740186,-85.74375991337178&output=classic";
                }
                else
                {
                    return "https://church.example";
                }
            }
        }

        /// <summary>
        /// Android receives a listen:: command carrying the service id; other platforms call a
        /// script function inside the page.
        /// </summary>
        public string AudioPlayerLink
        {
            get
            {
                if (Device.RuntimePlatform == "Android")
                {
                    // Opens the native audio page for this service, e.g. listen::{"ServiceId":"42"}.
                    return "listen::{\"ServiceId\":\"" + ServiceId.ToString() + "\"}";
                }
                else
                {
                    return "javascript:showAudioPlayer()";
                }

            }
        }

        /// <summary>
        /// Same command shape as the Android audio link, for example previous::{"ServiceId":"7"},
        /// embedded in each previous-service entry.
        /// </summary>
        public string ServiceNavigationLink
        {
            get
            {
                return "previous::{\"ServiceId\":\"" + ServiceId.ToString() + "\"}";
            }
        }

        /// <summary>
        /// Renders one audio-player-item template per file in ServicePart order and concatenates
        /// them; null AudioFiles yields an empty string. Setting ServiceTapeTitle first lets part 2
        /// be labelled with this tape's title, and it changes the TabernacleAudio objects
        /// themselves.
        /// </summary>
        public string  AudioPlayerItems
        { 
            get
            {
                string result = "";
                if (AudioFiles != null)
                {
                   AudioFiles.OrderBy(a => a.ServicePart).ToList().ForEach(a =>
                   {
                       a.ServiceTapeTitle = this.TapeTitle;
                       result += StaticAssets.Main.Html("audio-player-item.html", new Dictionary<string, string> {
                           { "url", a.FullPath_Streaming },
                           { "url-download", a.FullPath_Download },
                           { "title", a.ServicePartDescription },
                           { "waveform-peaks", a.waveformPeaks }
                       });
                   });
                }

                return result;
            }
        }


        /// <summary>
        /// Builds the full page shown for a service. Tape services get the letter layout with
        /// audio, previous services, watermark and scripts. Prayer and communion get the event
        /// layout with registration, and unknown types get an update-required page; neither of
        /// those loads scripts.
        /// </summary>
        public HtmlWebViewSource LetterHtml
        {
            get
            {
                string html;
                string css;
                string scripts = "";
                switch (ServiceTypeId)
                {
                    // Tape Service
                    case 0:
                        html = StaticAssets.Main.ServiceLetterPageHtml(Letter, DisplayDate, DisplayTimeAndLocation, TapeDate.ToUpper(), TapeTitle, DisplaySermonLength,
                             DirectionsLink, TableSermonUrl, AudioPlayerLink, PreviousServicesListHtml, AudioPlayerItems, LetterWatermarkIcon);
                        css = StaticAssets.Main.Css("bootstrap.min.css") + StaticAssets.Main.Css("audio-player.css") + StaticAssets.Main.Css("letter-page.css") + StaticAssets.Main.Css("letter-text.css") + StaticAssets.Main.Css("letter-theme-dark.css");
                        scripts = StaticAssets.Main.JavaScript("audio-player.js") + StaticAssets.Main.JavaScript("letter.js");

                        break;
                    // Prayer and Communion
                    case 1:
                    case 2:
                        css = StaticAssets.Main.Css("event-page.css") + StaticAssets.Main.Css("letter-text.css");
                        html = StaticAssets.Main.ServiceEventPageHtml(
                            EventWatermarkIcon,
                            DisplayTitleUpper,
                            DisplayDate,
                            DisplayEventTime,
                            EventLocationDisplay, Letter, EventRegistrationHtml);
                        break;
                    // Default
                    default:
                        css = StaticAssets.Main.Css("update-required.css");
                        html = StaticAssets.Main.Html("update-required.html");
                        break;
                }

                // Any <feedback/> placeholder in the chosen markup is replaced here, for every
                // branch, before the page is wrapped with its CSS and scripts.
                html = html.Replace("<feedback/>", FeedbackButtonHtml);
                

                var source = new HtmlWebViewSource();
                source.Html = StaticAssets.Main.HtmlDocument(html, css, scripts);
                return source;
            }
        }

        /// <summary>
        /// Feedback button template keyed to this service's ServiceGuid.
        /// </summary>
        public string FeedbackButtonHtml
        {
            get
            {
                return StaticAssets.Main.Html("feedback-button.html", new Dictionary<string, string> {
                           { "service-guid", this.ServiceGuid },
                           { "button-text", "Leave Feedback" }
                       });
            }
        }

        /// <summary>
        /// The sign-in button appears only while UpcomingServiceEndDate is after GetJeffTime and
        /// HideRegistrationButton is false.
        /// </summary>
        public string EventRegistrationHtml
        {
            get
            {
                if (UpcomingServiceEndDate > DateTimeUtil.Main.GetJeffTime() && !HideRegistrationButton)
                {
                    return StaticAssets.Main.Html("event-registration.html", new Dictionary<string, string> {
                           { "button-text", "Sign In" }
                       });

                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Requires status 3 and a ServicePublishDate before the current UTC time shifted by
        /// EasternTimezoneOffsetFromUTC hours. With an offset of -4, a date counts as published
        /// once it is earlier than UTC minus four hours.
        /// </summary>
        public bool IsServicePublished
        {
            get
            {
                if (ServicePublishStatus == 3)
                {
                    // Publish Now With Optional Publish Date
                    if (ServicePublishDate < DateTime.UtcNow.AddHours(DateTimeUtil.Main.EasternTimezoneOffsetFromUTC))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                
            }
        }

        /// <summary>
        /// Lists earlier services newest first, each linking back through ServiceNavigationLink;
        /// every entry needs a non-null Location.
        /// </summary>
        public string PreviousServicesListHtml
        {
            get
            {
                string result = "";
                if (PreviousServices != null && PreviousServices.Count > 0)
                {
                    PreviousServices.OrderByDescending(s => s.ServiceDate).ToList().ForEach(s =>
                    {
                        result += StaticAssets.Main.Html("previous-service-item.html", new Dictionary<string, string> {
                                { "link", s.ServiceNavigationLink},
                                { "date", s.ServiceDate.ToString("MMMM dd, yyyy") },
                                { "location",s.Location.ToUpper() }
                            });
                    });
                }
                else
                {
                    result = StaticAssets.Main.Html("previous-service-empty.html", new Dictionary<string, string> {
                                { "msg", "There are no other services for this Tape."}                               
                            });
                }

                return result;

            }
        }

        /// <summary>
        /// HOME selects the home watermark, BT or YFYC the church one, and any other location gets
        /// none.
        /// </summary>
        public string LetterWatermarkIcon
        {
            get
            {                
                if (Location.ToUpper() == "HOME")
                {
                    return StaticAssets.Main.Html("letter-watermark-home.html");
                }
                else if (Location.ToUpper() == "BT" || Location.ToUpper() == "YFYC")
                {
                    return StaticAssets.Main.Html("letter-watermark-church.html");
                }
                else
                {
                    return "";
                }

            }
        }

        /// <summary>
        /// Prayer and communion have their own watermark; every other type, including tape, gets
        /// the generic one.
        /// </summary>
        public string EventWatermarkIcon
        {
            get
            {
                switch (ServiceTypeId)
                {
                    // Cottage Prayer
                    case 1:
                        return StaticAssets.Main.Html("event-watermark-prayer.html");
                        
                    // Communion
                    case 2:
                        return StaticAssets.Main.Html("event-watermark-communion.html");

                    default:
                        return StaticAssets.Main.Html("event-watermark-generic.html");
                }
            }
        }

        /// <summary>
        /// BT becomes "AT THE MIMETOR"; any other location is upper-cased and prefixed with "AT ".
        /// </summary>
        public string EventLocationDisplay
        {
            get
            {
                if (Location.ToUpper() == "BT")
                {
                    return "AT THE MIMETOR";
                }
                else
                {
                    return "AT " + Location.ToUpper();
                }
            }
        }

       

        /// <summary>
        /// When a service counts as over. A tape service at 10:00 with 5,400,000 ms ends at 11:30.
        /// Prayer and communion use EventEndTime, falling back to ServiceDate, and other types end
        /// at ServiceDate.
        /// </summary>
        public DateTime UpcomingServiceEndDate
        {
            get
            {
                switch (ServiceTypeId)
                {

                    // Tape Service
                    case 0:
                        // TapeMilliseconds is the total service time to add to the ServiceDate
                        return ServiceDate.AddMilliseconds(TapeMilliseconds);

                    // Cottage Prayer
                    case 1:
                    case 2:                        
                        return EventEndTime ?? ServiceDate;

                    // Default
                    default:
                        return ServiceDate;

                }
            }
        }

               
    }

    /// <summary>
    /// Stored audio file for one part of a service, linked by ServiceId; ServicePart orders and
    /// labels the parts.
    /// </summary>
    public class TabernacleAudio
    {
        [PrimaryKey]
        public int TabernacleAudioId { get; set; }
        public int ServiceId { get ; set ; }
        public int ServicePart { get; set; }
        public string IsoCode { get ; set ; }
        public string FileName { get; set; }
        public string FullPath_Download { get; set; }
        public string FullPath_Streaming { get; set; }
        public string LanguageId { get; set; }

        [Ignore]
        public string ServiceTapeTitle { get; set; }

        /// <summary>
        /// Not stored; marks the selected track and drives PlaylistTextColor.
        /// </summary>
        [Ignore]
        public bool isSelectedTrack { get; set; } = false;

        public TabernacleAudio()
        {
        }

        /// <summary>
        /// Sets only the tape title used when labelling part 2.
        /// </summary>
        public TabernacleAudio(string TapeTitle)
        {
            this.ServiceTapeTitle = TapeTitle;
        }

        /// <summary>
        /// Parts 1 and 3 have fixed labels, part 2 uses the tape title or "The Message" when none
        /// was set, and any other part shows its FileName.
        /// </summary>
        public string ServicePartDescription   
        { 
            get
            {
                switch (ServicePart)
                {
                    case 1:
                        return "Preliminary";
                       
                    case 2:
                        return ServiceTapeTitle ?? "The Message";
                       
                    case 3:
                        return "Closing";
                        
                    default:
                        return FileName;

                }
            }
        }

        public string PlaylistTextColor
        {
            get => isSelectedTrack ? "#e23d72" : "#aaa";
        }

        /// <summary>
        /// Returns the same fixed list of comma-separated peak values for every file;
        /// AudioPlayerItems passes it to the player template.
        /// </summary>
        public string waveformPeaks {
            get => "0.5,0.8,0.5,0.9,0.9,0.5,0.7,0.3,0.4,0.5,0.5,0.6,0.9,0.6,0.6,1,0.5,0.7,0.6,0.6,0.5,0.9,0.7,0.2,0.5,0.2,0.6,0.2,0.4,0.8,0.3,0.3,0.9,0.4,0.3,1,0.4,0.6,0.2,0.5,0.3,0.5,0.6,0.9,0.4,0.3,0.8,0.8,0.2,0.7,0.4,0.3,0.2,0.3,0.9,0.5,0.9,0.2,0.9,0.4,0.9,0.3,0.5,0.2,0.5,0.8,0.4,0.7,0.4,0.9,0.6,0.7,0.4,0.4,0.8,0.8,0.4,0.3,0.2,0.4,0.8,0.8,0.9,0.8,0.6,0.4,0.2,0.8,0.3,0.9,0.3,0.7,0.7,0.4,0.8,0.5,0.4,0.5,0.7,0.7,0.7,0.4,0.5,0.2,0.5,0.6,0.5,0.8,0.7,0.7,0.4,0.4,0.9,0.6,0.6,0.5,0.9,0.6,0.9,0.2,0.9,0.7,0.5,0.2,0.8,0.5,0.5,0.9,1,0.7,0.5,0.4,0.4,0.4,0.2,0.5,0.7,1,0.3,0.8,0.6,0.4,0.7,1,0.4,0.9,0.9,1,0.9,0.8,1,0.7,0.5,0.3,0.3,1,0.5,0.5,0.6,0.6,0.7,0.4,0.6,0.8,0.9,0.5,0.7,0.8,0.9,0.6,0.8,0.2,0.9,0.5,0.7,0.3,0.6,0.2,0.5,0.2,0.3,0.6,0.7,0.8,0.9,0.8,0.5,0.6,0.8,0.3,0.9,0.6,0.7,0.2,0.6,0.5,0.9,0.8,0.4,0.7";
        }
    }
}
