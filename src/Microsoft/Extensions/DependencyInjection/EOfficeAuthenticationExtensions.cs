using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Zentefen.AspNetCore.Authentication.EOffice;

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Extension methods to add <see cref="EOfficeAuthenticationHandler"/>.
    /// </summary>
    public static class EOfficeAuthenticationExtensions
    {
        /// <summary>
        /// Adds <see cref="EOfficeAuthenticationHandler"/> to the specified
        /// <see cref="AuthenticationBuilder"/>, which enables EOfficeAuthentication authentication capabilities.
        /// </summary>
        /// <param name="builder">The <see cref="AuthenticationBuilder"/>.</param>
        /// <returns>A reference to this instance after the operation has completed.</returns>
        public static AuthenticationBuilder AddEOffice(this AuthenticationBuilder builder)
            => AddEOffice(builder, EOfficeAuthenticationDefaults.AuthenticationScheme, configureOptions: null);

        /// <summary>
        /// Adds <see cref="EOfficeAuthenticationHandler"/> to the specified
        /// <see cref="AuthenticationBuilder"/>, which enables EOfficeAuthentication authentication capabilities.
        /// </summary>
        /// <param name="builder">The <see cref="AuthenticationBuilder"/>.</param>
        /// <param name="configureOptions">A delegate to configure <see cref="EOfficeAuthenticationOptions"/>.</param>
        /// <returns>A reference to this instance after the operation has completed.</returns>
        public static AuthenticationBuilder AddEOffice(this AuthenticationBuilder builder, Action<EOfficeAuthenticationOptions> configureOptions)
            => AddEOffice(builder, EOfficeAuthenticationDefaults.AuthenticationScheme, configureOptions);

        /// <summary>
        /// Adds <see cref="EOfficeAuthenticationHandler"/> to the specified
        /// <see cref="AuthenticationBuilder"/>, which enables EOfficeAuthentication authentication capabilities.
        /// </summary>
        /// <param name="builder">The <see cref="AuthenticationBuilder"/>.</param>
        /// <param name="authenticationScheme">The authentication scheme.</param>
        /// <param name="configureOptions">A delegate to configure <see cref="EOfficeAuthenticationOptions"/>.</param>
        /// <returns>A reference to this instance after the operation has completed.</returns>
        public static AuthenticationBuilder AddEOffice(this AuthenticationBuilder builder, string authenticationScheme, Action<EOfficeAuthenticationOptions> configureOptions)
            => AddEOffice(builder, authenticationScheme, EOfficeAuthenticationDefaults.DisplayName, configureOptions);

        /// <summary>
        /// Adds <see cref="EOfficeAuthenticationHandler"/> to the specified
        /// <see cref="AuthenticationBuilder"/>, which enables EOfficeAuthentication authentication capabilities.
        /// </summary>
        /// <param name="builder">The <see cref="AuthenticationBuilder"/>.</param>
        /// <param name="authenticationScheme">The authentication scheme.</param>
        /// <param name="displayName">A display name for the authentication handler.</param>
        /// <param name="configureOptions">A delegate to configure <see cref="EOfficeAuthenticationOptions"/>.</param>
        /// <returns>A reference to this instance after the operation has completed.</returns>
        public static AuthenticationBuilder AddEOffice(this AuthenticationBuilder builder, string authenticationScheme, string displayName, Action<EOfficeAuthenticationOptions> configureOptions)
        {
            // TryAddSingleton registers the post-configure step only once, even when AddEOffice is
            // called for several schemes. That single instance then runs for every named options
            // instance.
            builder.Services.TryAddSingleton<IPostConfigureOptions<EOfficeAuthenticationOptions>, EOfficeAuthenticationPostConfigureOptions>();
            // Options are named by the scheme, so configureOptions and any configuration bound
            // under the same name both feed this handler. A null delegate adds nothing.
            // Registering an existing scheme name again throws.
            return builder.AddScheme<EOfficeAuthenticationOptions, EOfficeAuthenticationHandler>(authenticationScheme, displayName, configureOptions);
        }
    }
}
