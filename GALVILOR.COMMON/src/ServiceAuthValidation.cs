using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// Checks the user name and key a WCF client sends. ConfigWCFClient sends NDSUSER and its
    /// service key unless its section names others; only that pair is accepted.
    /// </summary>
    public class ServiceAuthValidation : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
            if (userName != "NDSUSER" || password != "<service-key>")
            {
                throw new SecurityTokenValidationException("Invalid service user or key");
            }
        }
    }
}
