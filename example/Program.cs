// 示例宿主：代替加载本插件的宿主程序（Zentefen.AspNetCore.Plugin 的宿主），宿主程序在此无法获得。
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Zentefen.AspNetCore.Authentication.EOffice;
using Zentefen.AspNetCore.Plugin;

var builder = WebApplication.CreateBuilder(args);
//加载插件并让它配置服务
var startup = (IPluginStartup)new PluginServiceProvider().GetService(typeof(IPluginStartup));
// This must run before Build, because the service collection can no longer be changed once the app
// is built.
startup.ConfigureServices(builder.Services, builder.Configuration);

var app = builder.Build();
//以 EOffice 方案认证提交的表单
app.MapPost("/", async (HttpContext context) =>
{
    // Authenticating by scheme name needs no authentication middleware or default scheme; on
    // failure the handler's message is returned with status 401.
    var result = await context.AuthenticateAsync(EOfficeAuthenticationDefaults.AuthenticationScheme);
    return result.Succeeded
        ? Results.Text(result.Principal.FindFirstValue(ClaimTypes.NameIdentifier))
        : Results.Text(result.Failure?.Message, statusCode: StatusCodes.Status401Unauthorized);
});
app.Run();
