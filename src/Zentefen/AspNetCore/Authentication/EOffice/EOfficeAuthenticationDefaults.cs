using Microsoft.AspNetCore.Authentication;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    /// <summary>
    /// EOfficeAuthentication 身份验证方案常量。
    /// </summary>
    public class EOfficeAuthenticationDefaults
    {
        /// <summary>
        /// 身份验证方案默认名称。
        /// </summary>
        public static readonly string AuthenticationScheme = "EOffice";
        /// <summary>
        /// 身份验证方案默认显示名称。
        /// </summary>
        public static readonly string DisplayName = "E-Office";
    }
}
