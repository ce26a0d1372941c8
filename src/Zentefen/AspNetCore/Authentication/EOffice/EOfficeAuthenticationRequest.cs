/*
 * Holds the fields read from the signed form post and performs the two checks the handler runs on
 * them: the hash signature and the timestamp range.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Zentefen.AspNetCore.Authentication.EOffice
{
    internal class EOfficeAuthenticationRequest
    {
        /// <summary>
        /// 请求备注，需要跳转到E-Office的AppServer地址。
        /// </summary>
        public string Scheme { get; set; }
        /// <summary>
        /// 客户端应用系统编号。
        /// </summary>
        public string SystemId { get; set; }
        /// <summary>
        /// E-Office用户ID。
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 签名。
        /// </summary>
        public string Sign { get; set; }
        /// <summary>
        /// 时间戳。
        /// </summary>
        public long TimeStamp { get; set; }

        /// <summary>
        /// 比较时间戳是否正确。
        /// </summary>
        public bool IsTimeStampInSliding(long min,long max)
        {
            // Both bounds are inclusive.
            return TimeStamp >= min && TimeStamp <= max;
        }

        /// <summary>
        /// 比较签名是否正确。
        /// </summary>
        public bool VerifySignature(HashAlgorithm algorithm,string salt)
        {
            var builder = new StringBuilder();
            // The signed text is the user id, then the salt, then the decimal timestamp, with no
            // separators; a null UserId adds nothing.
            builder.Append(UserId)
                .Append(salt)
                .Append(TimeStamp);
            var sign = algorithm.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString()));
            // The hash bytes become uppercase hex without dashes, for example 0x0A,0xFF becomes
            // "0AFF".
            var format = BitConverter.ToString(sign).Replace("-", string.Empty);
            var expected = Encoding.UTF8.GetBytes(format);
            // Uppercasing the client value lets lowercase hex match, while a null Sign becomes
            // empty and fails.
            var actual = Encoding.UTF8.GetBytes((Sign ?? string.Empty).ToUpperInvariant());
            // The comparison takes the same time for equal-length inputs, and inputs of different
            // length return false.
            return CryptographicOperations.FixedTimeEquals(expected, actual);
        }
    }
}
