/*
 * Registers EOffice authentication from plugin startup. It binds the
 * "EOfficeAuthenticationOptions" configuration section to the named options of the default scheme,
 * then adds the scheme itself.
 */
using Zentefen.AspNetCore.Plugin;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    /// <summary>
    /// EOffice 身份验证扩展插件启动类。
    /// </summary>
    public class EOfficeAuthenticationPluginStartup : IPluginStartup
    {
        /// <summary>
        /// 初始化 EOffice 身份验证扩展插件启动类新实例。
        /// </summary>
        public EOfficeAuthenticationPluginStartup() { }

        /// <summary>
        /// 配置服务容器。
        /// </summary>
        public void ConfigureServices(IServiceCollection services,IConfiguration configuration)
        {
            //配置 EOffice 身份验证选项
            var options = configuration.GetSection("EOfficeAuthenticationOptions");
            // The options are named after the default scheme, the same name AddEOffice() uses, so
            // the handler reads these bound values.
            services.Configure<EOfficeAuthenticationOptions>(EOfficeAuthenticationDefaults.AuthenticationScheme, options);
            //添加服务的身份验证机制
            var builder = services.AddAuthentication();
            builder.AddEOffice();
        }
    }
}
