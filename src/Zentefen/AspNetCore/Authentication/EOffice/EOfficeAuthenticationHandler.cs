/*
 * Authenticates form posts signed by E-Office. GetRequest copies the form fields into an
 * EOfficeAuthenticationRequest. HandleAuthenticateAsync then checks that request's hash signature
 * with the configured algorithm and salt, and only after that checks its timestamp against a
 * sliding window around the current UTC time. Only a request that passes both checks gets a ticket
 * whose principal carries the user id. Each failure returns a Fail result with the same properties
 * object.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    /// <summary>
    /// EOfficeAuthentication 身份验证处理程序。
    /// </summary>
    public class EOfficeAuthenticationHandler : AuthenticationHandler<EOfficeAuthenticationOptions>
    {
        /// <summary>
        /// All four services go straight to the base handler, which resolves Options for the scheme
        /// name on each request.
        /// </summary>
        public EOfficeAuthenticationHandler(IOptionsMonitor<EOfficeAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock)
            : base(options, logger, encoder, clock)
        {
        }

        /// <summary>
        /// 把认证处理程序的 <see cref="AuthenticationHandler{TOptions}.Events"/> 属性初始化。
        /// </summary>
        /// <returns></returns>
        protected override async Task InitializeEventsAsync()
        {
            // No custom events are set up; the base handler's default initialization is kept.
            await base.InitializeEventsAsync();
        }

        /// <summary>
        /// 认证身份验证方案.
        /// </summary>
        /// <returns></returns>
        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // Nothing below is awaited, so this line keeps the method async while returning a
            // completed task.
            await Task.CompletedTask;
            var properties = new AuthenticationProperties();
            // The same properties instance goes into every Fail result and into the success
            // ticket, so each outcome carries the "useclaim" parameter.
            properties.SetParameter("useclaim", true);
            //非表单请求无法认证
            if (!Context.Request.HasFormContentType)
            {
                // Without form content the fields that GetRequest reads do not exist, so the
                // request is refused before they are accessed.
                return AuthenticateResult.Fail("Request is not a form post.", properties);
            }
            //获取请求
            var request = GetRequest();
            //获取滑动窗口
            var slidingMilliSeconds = Options.SlidingSeconds * 1000;
            // The window is taken from DateTimeOffset.UtcNow rather than the handler's Clock.
            var unixTimeMilliSeconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var minMilliSeconds = unixTimeMilliSeconds - slidingMilliSeconds;
            // With the default SlidingSeconds of 60 and a current time of 1,000,000,000 ms, min is
            // 999,940,000 and max is 1,000,060,000.
            var maxMilliSeconds = unixTimeMilliSeconds + slidingMilliSeconds;
            //创建Hash算法
            var hash = HashAlgorithm.Create(Options.HashAlgorithm ?? string.Empty);
            // A null option is passed as an empty string, and an unrecognized algorithm name makes
            // Create return null.
            if (hash == null)
            {
                Logger.LogError("Authentication hash algorithm {algorithm} instance is null", Options.HashAlgorithm);
                return AuthenticateResult.Fail(string.Format(Resource.OptionHashAlgorithmInvalid, nameof(EOfficeAuthenticationOptions.HashAlgorithm)), properties);
            }
            //验签
            if (!request.VerifySignature(hash, Options.HashSalt))
            {
                Logger.LogWarning("Authentication request signature verify failed, user {userid}, timestamp {timestamp}, sign {sign}", request.UserId, request.TimeStamp, request.Sign);
                // This return skips the Dispose call after the check, so the algorithm is released
                // here instead.
                hash.Dispose();
                return AuthenticateResult.Fail(Resource.RequestSignatureInvalid, properties);
            }
            //释放资源
            hash.Dispose();
            //校验时间戳
            if (!request.IsTimeStampInSliding(minMilliSeconds, maxMilliSeconds))
            {
                // The signature is checked before the timestamp, so only correctly signed requests
                // reach this window check.
                Logger.LogWarning("Authentication request timestamp out of sliding window, user {userid}, timestamp {timestamp}", request.UserId, request.TimeStamp);
                return AuthenticateResult.Fail("Request timestamp is out of the sliding window.", properties);
            }
            //构造声明
            var identity = new ClaimsIdentity(Scheme.Name);
            // Giving the identity an authentication type (the scheme name) is what makes
            // IsAuthenticated true.
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, request.UserId));
            identity.AddClaim(new Claim(ClaimTypes.Name, string.Empty));
            //构造票据
            var principal = new ClaimsPrincipal(identity);
            var ticket = new AuthenticationTicket(principal, properties, Scheme.Name);
            return AuthenticateResult.Success(ticket);
        }

        /// <summary>
        /// 获取请求参数。
        /// </summary>
        private EOfficeAuthenticationRequest GetRequest()
        {
            var request = new EOfficeAuthenticationRequest();
            // FirstOrDefault takes only the first value of each field, and a missing field gives
            // null.
            request.Scheme = Context.Request.Form["scheme"].FirstOrDefault();
            request.SystemId = Context.Request.Form["sid"].FirstOrDefault();
            request.UserId = Context.Request.Form["uid"].FirstOrDefault();
            // A missing or non-numeric timestamp becomes 0, which is also the value hashed during
            // signature verification.
            request.TimeStamp = long.TryParse(Context.Request.Form["timestamp"].FirstOrDefault(), out long timeStamp) ? timeStamp : 0;
            // The client's signature is read from the "secret" form field.
            request.Sign = Context.Request.Form["secret"].FirstOrDefault();
            return request;
        }
    }
}
