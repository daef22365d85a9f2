using System;

namespace MimeTor.Api
{
    /// <summary>
    /// Addresses of the church API and the content storage. The production hosts are the
    /// defaults; MIMETOR_API_URL and MIMETOR_STORAGE_URL point a run elsewhere.
    /// </summary>
    public static class ApiConstants
    {
        public static string ApiServerUrl => Environment.GetEnvironmentVariable("MIMETOR_API_URL") ?? "https://api.mimetor.example";

        // {0} event id
        public const string ApiPrimaryEventUrl = "/api/events/{0}";

        // {0} account (name) id
        public const string ApiPrimaryEventRegistationGetByAccountId = "/api/registrations/account/{0}";

        // {0} time slot id, {1} account (name) id, {2} participants
        public const string ApiPrimaryEventRegistrationEndpoint = "/api/registrations/{0}/{1}/{2}";

        // {0} time slot id, {1} account (name) id
        public const string ApiPrimaryEventUnRegisterEndpointByTimeSlotNameId = "/api/registrations/{0}/{1}";

        public static string BlobStorageUrl => Environment.GetEnvironmentVariable("MIMETOR_STORAGE_URL") ?? "https://content.mimetor.example";

        public const string BlobManifestUrlAll = "/services/manifest.json";

        public const string NotificationManifestUrl = "/notices/manifest.json";

        // Read-only shared access signature appended to every storage address.
        public const string BlobStorageSas = "?sv=2020-08-04&sp=r";
    }
}
