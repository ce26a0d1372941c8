/*
 * Checks EOffice form-post sign-in by building a service container the way a host does, either
 * through the plugin startup reading the EOfficeAuthenticationOptions section or through a
 * caller's own AddEOffice registration. Each request carries uid, a millisecond timestamp and a
 * hex secret hashed from uid, salt and timestamp in that order. Successful cases must yield a
 * NameIdentifier claim equal to uid. Failing cases are told apart only by the failure message.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Xunit;
using Zentefen.AspNetCore.Plugin;

namespace Zentefen.AspNetCore.Authentication.EOffice.Tests
{
    public class EOfficeAuthenticationTests
    {
        private const string Salt = "_msg1_";

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// Hashes the UTF-8 text of uid, then salt, then timestamp digits, and encodes it as
        /// lowercase hex, so "u1001" at time t hashes "u1001_msg1_" followed by t.
        /// </summary>
        private static string Md5Secret(string uid, long timestamp)
            => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(uid + Salt + timestamp)));

        // 像宿主一样：注册配置与日志，再由插件配置服务。
        private static IServiceProvider StartPlugin(string hashAlgorithm)
        {
            // SlidingSeconds of 60 is the window that the stale-timestamp case exceeds by one
            // second.
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["EOfficeAuthenticationOptions:HashAlgorithm"] = hashAlgorithm,
                ["EOfficeAuthenticationOptions:HashSalt"] = Salt,
                ["EOfficeAuthenticationOptions:SlidingSeconds"] = "60",
            }).Build();
            var services = HostServices(configuration);
            var startup = (IPluginStartup)new PluginServiceProvider().GetService(typeof(IPluginStartup));
            startup.ConfigureServices(services, configuration);
            return services.BuildServiceProvider();
        }

        private static ServiceCollection HostServices(IConfiguration configuration)
        {
            var services = new ServiceCollection();
            // The generic argument is inferred from the parameter, so this registers the instance
            // as IConfiguration.
            services.AddSingleton(configuration);
            // Authentication handlers take a logger factory, so resolving a scheme fails without
            // logging.
            services.AddLogging();
            return services;
        }

        /// <summary>
        /// The scheme and sid fields are fixed, and only uid, timestamp and secret vary between
        /// cases.
        /// </summary>
        private static Task<AuthenticateResult> Authenticate(IServiceProvider provider, string scheme, string uid, long timestamp, string secret)
            => Authenticate(provider, scheme, new Dictionary<string, StringValues>
            {
                ["scheme"] = "app", ["sid"] = "1", ["uid"] = uid, ["timestamp"] = timestamp.ToString(), ["secret"] = secret,
            });

        // form 为 null 时发送不带表单的请求。
        private static Task<AuthenticateResult> Authenticate(IServiceProvider provider, string scheme, Dictionary<string, StringValues> form)
        {
            // 每个请求一个作用域，与宿主相同。
            var context = new DefaultHttpContext { RequestServices = provider.CreateScope().ServiceProvider };
            // Without a form, ContentType stays unset, so the request is not form content.
            if (form != null)
            {
                context.Request.ContentType = "application/x-www-form-urlencoded";
                // Assigning Form directly supplies the fields without writing a request body.
                context.Request.Form = new FormCollection(form);
            }
            // The authentication service picks the handler by the scheme name passed here.
            return context.RequestServices.GetRequiredService<IAuthenticationService>().AuthenticateAsync(context, scheme);
        }

        [Fact]
        public async Task PluginStartSignsInWithSettingsFromSection()
        {
            var provider = StartPlugin("MD5");
            var timestamp = Now;

            var result = await Authenticate(provider, "EOffice", "u1001", timestamp, Md5Secret("u1001", timestamp));

            Assert.True(result.Succeeded, result.Failure?.Message);
            Assert.Equal("u1001", result.Principal.FindFirstValue(ClaimTypes.NameIdentifier));
        }

        [Fact]
        public async Task CallerRegistrationSignsInUnderOwnScheme()
        {
            // An empty configuration shows this path needs no options section.
            var services = HostServices(new ConfigurationBuilder().Build());
            services.AddAuthentication().AddEOffice("Partner", "Partner", options =>
            {
                options.HashAlgorithm = "SHA256";
                options.HashSalt = "pepper";
            });
            var timestamp = Now;
            // Same uid, salt, timestamp order as Md5Secret, but SHA-256 encoded as uppercase hex.
            var secret = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("u2002pepper" + timestamp)));

            var result = await Authenticate(services.BuildServiceProvider(), "Partner", "u2002", timestamp, secret);

            Assert.True(result.Succeeded, result.Failure?.Message);
            Assert.Equal("u2002", result.Principal.FindFirstValue(ClaimTypes.NameIdentifier));
        }

        [Fact]
        public async Task RejectsWrongSecretStaleTimestampUnknownAlgorithmAndMissingForm()
        {
            var provider = StartPlugin("MD5");
            var now = Now;
            // 61,000 ms is 61 seconds, one second past the 60-second window.
            var stale = now - 61_000;

            // The secret is computed for u1002 but sent with uid u1001, so the hashes differ.
            var wrongSecret = await Authenticate(provider, "EOffice", "u1001", now, Md5Secret("u1002", now));
            var outOfWindow = await Authenticate(provider, "EOffice", "u1001", stale, Md5Secret("u1001", stale));
            // A separate container whose HashAlgorithm names no known hash.
            var unknownAlgorithm = await Authenticate(StartPlugin("NoSuchHash"), "EOffice", "u1001", now, Md5Secret("u1001", now));
            var noForm = await Authenticate(provider, "EOffice", null);
            // A form without uid fails with the same message as a wrong secret.
            var missingUid = await Authenticate(provider, "EOffice", new Dictionary<string, StringValues>
            {
                ["timestamp"] = now.ToString(), ["secret"] = Md5Secret("u1001", now),
            });

            Assert.Equal("Request signature is invalid.", wrongSecret.Failure?.Message);
            Assert.Contains("sliding window", outOfWindow.Failure?.Message);
            Assert.Contains("HashAlgorithm", unknownAlgorithm.Failure?.Message);
            Assert.Equal("Request is not a form post.", noForm.Failure?.Message);
            Assert.Equal("Request signature is invalid.", missingUid.Failure?.Message);
        }
    }
}
