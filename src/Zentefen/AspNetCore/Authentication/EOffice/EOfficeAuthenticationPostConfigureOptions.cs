/*
 * A post-configure step for the EOffice options, which AddEOffice registers once as a singleton;
 * it is built with the application's IConfiguration.
 */
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    internal class EOfficeAuthenticationPostConfigureOptions : IPostConfigureOptions<EOfficeAuthenticationOptions>
    {
        private readonly IConfiguration _configuration;

        public EOfficeAuthenticationPostConfigureOptions(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void PostConfigure(string name, EOfficeAuthenticationOptions options)
        {
        }
    }
}
