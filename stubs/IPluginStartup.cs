// 替身：代替插件宿主的契约（Zentefen.AspNetCore.Plugin），宿主程序在此无法获得。
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Zentefen.AspNetCore.Plugin
{
    /// <summary>
    /// 插件启动类，由宿主调用以配置服务容器。
    /// </summary>
    public interface IPluginStartup
    {
        /// <summary>
        /// 配置服务容器。
        /// </summary>
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);
    }
}
