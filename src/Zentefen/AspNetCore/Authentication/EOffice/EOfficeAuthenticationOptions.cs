using Microsoft.AspNetCore.Authentication;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    /// <summary>
    /// EOfficeAuthentication 身份验证方案选项。
    /// </summary>
    public class EOfficeAuthenticationOptions : AuthenticationSchemeOptions
    {
        /// <summary>
        /// 获取或设置哈希算法，支持所有标准算法类型，区分大小写，账号为System.Security.Cryptography.HashAlgorithm的子类。
        /// </summary>
        public string HashAlgorithm { get; set; }
        /// <summary>
        /// 获取或设置哈希算法盐，例：md5_msg1_md5!1418_str1，其中_msg1_为盐，可以自定义填写32个字符。
        /// </summary>
        public string HashSalt { get; set; }
        /// <summary>
        /// 获取或者设置滑动窗口时间，单位是秒，例：1.16进入E-Office平台携带一个UnixTime时间戳T1（精确到毫秒），
        /// 2.17通过在线（erp/public/index.php/app/online/login）接口验证用户并把用户登陆到在线，
        /// 3.54分钟后更换了设备，然后重新进入E-Office平台（00:57）携带之前的UnixTime时间戳T2（不确定时间），
        /// 那么风险窗口为54分钟，存在气体用户伪造登陆，影响服务器效能，当然服务器端设置了滑动窗口时间，否则T2请求将失效。
        /// </summary>
        public int SlidingSeconds { get; set; } = 60;
    }
}
