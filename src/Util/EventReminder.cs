/*
 * Event arguments that carry a reminder's title and message to handlers.
 */
using System;

namespace MimeTor.Util
{
    public class EventReminder : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
