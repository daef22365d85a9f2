/*
 * Bundles a content manifest with its services and finds one service by id.
 */
using System.Linq;
using System.Collections.Generic;

namespace MimeTor.Models
{
    public class ServicesInstallPackage
    {
        public ContentManifest Manifest { get; set; }
        public List<Service> ServiceList { get; set; }
 
        public Service GetServiceById(int id)
        {
            // Returns the first service whose ServiceId matches, or null when none does.
            return ServiceList.Where(s => s.ServiceId == id).FirstOrDefault();
        }
    }
}
