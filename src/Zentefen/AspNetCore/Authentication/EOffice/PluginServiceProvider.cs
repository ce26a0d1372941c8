/*
 * Gives the plugin host a service provider of its own. Its constructor builds a private container
 * that registers EOfficeAuthenticationPluginStartup as IPluginStartup, and GetService forwards
 * every lookup to that container.
 */
using System;
using Zentefen.AspNetCore.Plugin;
using Microsoft.Extensions.DependencyInjection;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    public class PluginServiceProvider : IPluginServiceProvider, IServiceProvider
    {
        private readonly IServiceProvider _inner;

        public PluginServiceProvider()
        {
            var services = new ServiceCollection();
            services.AddSingleton<IPluginStartup, EOfficeAuthenticationPluginStartup>();
            // The container is built once per instance and only contains the startup registration.
            _inner = services.BuildServiceProvider();
        }

        /// <summary>
        /// 获取插件实例。
        /// </summary>
        public object GetService(Type serviceType) => _inner.GetService(serviceType);
    }
}
