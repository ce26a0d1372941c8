// 替身：代替插件宿主的契约（Zentefen.AspNetCore.Plugin），宿主程序在此无法获得。
namespace Zentefen.AspNetCore.Plugin
{
    /// <summary>
    /// 插件服务提供程序标记接口，宿主由它取得插件实例。
    /// </summary>
    public interface IPluginServiceProvider
    {
    }
}
