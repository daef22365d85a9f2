/*
 * Carries one feedback message: the sender's name, email and country, the page or resource it
 * concerns, and client details.
 */
using System;

namespace MimeTor.Models
{
    public class Feedback
    {
        public int ResourceId { get;set; }
        public int PageId { get; set; }
        public String Message { get; set; }
        public String Email { get; set; }
        public String Country { get; set; }
        public String Name { get; set; }
        public String UserAgent { get; set; }
        public int IpAddress { get; set; }
    }
}
