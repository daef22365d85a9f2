using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace MimeTor.Sso
{
    /// <summary>
    /// The credentials of one account ("VGR" or "GALRERA"); SsoId is empty while signed out.
    /// </summary>
    public class SsoCredentialManager
    {
        public SsoCredentialManager(string domain)
        {
            this.domain = domain;
        }

        public string domain { get; }

        public string SsoId { get; private set; } = "";

        /// <summary>
        /// The member's number, by which the church API keys registrations.
        /// </summary>
        public int NameId { get; private set; }

        public string Name { get; private set; } = "";

        internal string IdentityToken { get; set; }

        internal void SignIn(IEnumerable<Claim> claims)
        {
            var list = claims.ToList();
            SsoId = list.FirstOrDefault(c => c.Type == "sub")?.Value ?? "";
            Name = list.FirstOrDefault(c => c.Type == "name")?.Value ?? "";
            int.TryParse(list.FirstOrDefault(c => c.Type == "name_id")?.Value, out var nameId);
            NameId = nameId;
        }

        internal void SignOut()
        {
            SsoId = "";
            Name = "";
            NameId = 0;
            IdentityToken = null;
        }
    }
}
