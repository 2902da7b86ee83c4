/*
 * Sends signed form requests to the CashRaceAPI path under the configured host, on behalf of an
 * operator. Login or LoginByToken must succeed on an instance first, because they store the secret
 * and operator id that createSign and getMethodUrl put into every later request. The login calls
 * themselves use createGlobalSign, which is built only from the machine's accessKey, cashAppId and
 * serial number taken from KnightRequest. GetData turns negative reply statuses into typed
 * exceptions, and the file methods reuse the same signed URL for downloads and multipart uploads.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DAL.Model;
using WebRequest;
using DAL.DataContext;
namespace DAL
{
    /// <summary>
    /// 骑士网络请求
    /// </summary>
    public class KnightRaceRequest
    {
        /// <summary>
        /// The venue row is loaded on first read and cached for the life of the process, so later
        /// changes made through RaceInfoManage are not seen here. A null result from an empty table
        /// is fetched again on the next read.
        /// </summary>
        static RaceInfo _raceInfo;
        private static string seriaNumber { get { return KnightRequest.seriaNumber; } }
        public static RaceInfo raceInfo
        {
            get
            {
                if (_raceInfo == null)
                {
                    _raceInfo = RaceInfoManage.GetRaceInfo();
                }
                return _raceInfo;
            }
        }
        /// <summary>
        /// 服务器地址 
        /// </summary>
        private static string host
        {
            get
            {
                return Path.Combine(ConfigurationManager.AppSettings["host"], "CashRaceAPI");
            }
        }
        /// <summary>
        /// 认证码
        /// </summary>
        public static string accessKey { get { return KnightRequest.accessKey; } }

        private static string token { get; set; }

        private static int cashAppId { get { return KnightRequest.cashAppId; } }
        /// <summary>
        /// 生成方法相关Url
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dcParams"></param>
        /// <returns></returns>
        private string getMethodUrl(string method, Dictionary<string, string> dcParams)
        {
            // DateTime ticks serve as the timestamp; the same value has to go into both the sign
            // and the query string, since the sign covers it.
            long timespan = DateTime.Now.Ticks;
            string sign = createSign(timespan, dcParams);
            // The query carries only the fixed fields. dcParams travel in the form body, and
            // secret, accessKey and seriaNumber are folded into the sign without being sent.
            return string.Format("{0}/{1}?timespan={2}&operate={3}&cashAppId={4}&sign={5}", host, method, timespan, operate, cashAppId, sign);
        }

        /// <summary>
        /// Signs requests that need no operator, so secret and operate are left out. Entries are
        /// sorted by key and joined as key then value; for example, {b:2, a:1} gives "a1b2". The
        /// UTF-8 bytes of that string are hashed with MD5 and returned as 32 uppercase hex digits
        /// with the dashes removed.
        /// </summary>
        private string createGlobalSign(long timespan, Dictionary<string, string> datas)
        {
            List<KeyPair> keys = new List<KeyPair>();
            keys.Add(new KeyPair { key = "timespan", value = timespan.ToString() });
            keys.Add(new KeyPair { key = "cashAppId", value = cashAppId.ToString() });
            if (datas != null)
            {
                foreach (var p in datas)
                {
                    keys.Add(new KeyPair { key = p.Key, value = p.Value });
                }
            }
            keys.Add(new KeyPair { key = "accessKey", value = accessKey });
            keys.Add(new KeyPair { key = "seriaNumber", value = seriaNumber });

            StringBuilder sb = new StringBuilder();
            foreach (var p in keys.OrderBy(c => c.key).ToArray())
            {
                sb.Append(p.key);
                sb.Append(p.value);
            }

            using (MD5 md5 = MD5.Create())
            {
                byte[] source = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                return BitConverter.ToString(source).Replace("-", "");
            }
        }
        /// <summary>
        /// 生成登录相关Url
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dcParams"></param>
        /// <returns></returns>
        private string getGlobalMethodUrl(string method, Dictionary<string, string> dcParams)
        {
            long timespan = DateTime.Now.Ticks;
            string sign = createGlobalSign(timespan, dcParams);
            // No operate field goes into this query, matching the global sign that leaves it out.
            return string.Format("{0}/{1}?timespan={2}&cashAppId={3}&sign={4}", host, method, timespan, cashAppId, sign);
        }
        /// <summary>
        /// 授权密钥
        /// </summary>
        public string secret
        {
            // Set only by a successful Login or LoginByToken and null until then. A null value
            // adds nothing after its key in the signed string.
            get;
            private set;
        }
        /// <summary>
        /// 操作的用户id
        /// </summary>
        public int operate
        {
            get;
            private set;
        }
        /// <summary>
        /// 生成验证信息字符串
        /// </summary>
        /// <param name="timespan"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        private string createSign(long timespan, Dictionary<string, string> datas)
        {
            // Builds the per-operator signature. It uses the same sorted key-value joining and MD5
            // as createGlobalSign, but adds secret and operate. A request signed before login
            // therefore uses an empty secret and operate 0.
            List<KeyPair> keys = new List<KeyPair>();
            keys.Add(new KeyPair { key = "timespan", value = timespan.ToString() });
            keys.Add(new KeyPair { key = "secret", value = secret });
            keys.Add(new KeyPair { key = "operate", value = operate.ToString() });
            keys.Add(new KeyPair { key = "cashAppId", value = cashAppId.ToString() });
            keys.Add(new KeyPair { key = "accessKey", value = accessKey });
            keys.Add(new KeyPair { key = "seriaNumber", value = seriaNumber });
            if (datas != null)
            {
                foreach (var p in datas)
                {
                    keys.Add(new KeyPair { key = p.Key, value = p.Value });
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (var p in keys.OrderBy(c => c.key).ToArray())
            {
                sb.Append(p.key);
                sb.Append(p.value);
            }

            using (MD5 md5 = MD5.Create())
            {
                byte[] source = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
                return BitConverter.ToString(source).Replace("-", "");
            }
        }
        /// <summary>
        /// 登陆赛马会管理账号
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Admin Login(string username, string password)
        {
            Dictionary<string, string> dcParams = new Dictionary<string, string>();
            // Requires a stored RaceInfo row; with an empty table, raceInfo is null and this line
            // throws NullReferenceException.
            dcParams.Add("raceId", raceInfo.id.ToString());
            dcParams.Add("username", username);
            dcParams.Add("password", password);
            string url = getGlobalMethodUrl("Login", dcParams);
            // The form fields sent are exactly the ones signed, so the password goes both into the
            // body and into the hash.
            LoginResult result = HttpRequestHelper.SendForm<LoginResult>(url, dcParams);
            // Success here is a positive status; zero counts as failure, unlike in GetData, which
            // accepts zero.
            if (result.status > 0)
            {
                secret = result.secret;
                operate = result.operate;
                // The token is put on the static HttpRequestHelper, so it is shared by every
                // instance, not kept on this one.
                HttpRequestHelper.Token = result.token;
                return new Admin() 
                { 
                    userId = operate, 
                    userName = username, 
                    realName = result.realName, 
                    token = result.token, 
                    maxDiscount = result.maxDiscount,
                    raceid=result.raceid,
                    raceName= result.raceName
                };
            }
            else
            {
                throw new KnightException(result.status, result.message);
            }
        }
        /// <summary>
        /// 通过Token登陆
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public string LoginByToken(string username, string token)
        {
            Dictionary<string, string> dcParams = new Dictionary<string, string>();
            dcParams.Add("raceId", raceInfo.id.ToString());
            dcParams.Add("username", username);
            dcParams.Add("token", token);
            string url = getGlobalMethodUrl("LoginByToken", dcParams);
            LoginResult result = HttpRequestHelper.SendForm<LoginResult>(url, dcParams);
            // Unlike Login, this stores secret and operate but leaves HttpRequestHelper.Token
            // unchanged, and hands the reply's token back to the caller.
            if (result.status > 0)
            {
                secret = result.secret;
                operate = result.operate;
                return result.token;
            }
            else
                throw new KnightException(result.status, result.message);
        }
        /// <summary>
        /// 以表单的形式请求
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dcParams"></param>
        /// <returns></returns>
        public T GetData<T>(string method, Dictionary<string, string> dcParams = null)
            where T : CallResult
        {
            // Depends on an earlier successful login on this same instance, because the sign
            // includes the secret and operate that the login stored.
            string url = getMethodUrl(method, dcParams);
            T callResult = HttpRequestHelper.SendForm<T>(url, dcParams);

            // Zero and positive statuses count as success. A negative status is cast to Exceptions
            // even when no member matches, and then falls to the default branch.
            if (callResult.status >= 0) return callResult;

            Exceptions status = (Exceptions)callResult.status;
            switch (status)
            {
                case Exceptions.UserBalanceNotEnough:
                    //会员超额异常
                    throw new KnightUserBalanceNotEnoughException(callResult.message, (callResult as MemberpayResult).raceMember);
                case Exceptions.RefundValueError:
                    // Likewise, T must be RefundResult here; otherwise the constructor receives
                    // null and throws while reading the message.
                    throw new KnightRefundValueErrorException(callResult as RefundResult);
                case Exceptions.NotLogged:
                    throw new KnightNotLoginException(callResult.message);
                default:
                    throw new KnightException(callResult.status, callResult.message);
            }
        }
        public Stream DownloadFile(string method, Dictionary<string, string> dcParams)
        {
            string url = getMethodUrl(method, dcParams);
            return HttpRequestHelper.GetStream(url, dcParams);
        }
        /// <summary>
        /// Returns as soon as the upload starts; progress and completion arrive through the given
        /// handlers. The URL is signed with no form fields, because the file goes only in the body.
        /// </summary>
        public void UploadFile(string method, string filePath, UploadProgressChangedEventHandler progressChanged, UploadDataCompletedEventHandler dataCompleted)
        {
            //创建一个Http网络请求对象
            string url = getMethodUrl(method, null);
            WebClient wc = new WebClient();

            //指定WebClient对象的上传进度改变事件
            wc.UploadProgressChanged += progressChanged;
            //指定WebClient对象的上传完成事件
            wc.UploadDataCompleted += dataCompleted;
            //使用相应的编码方式来组织POST提交的数据
            string boundary = DateTime.Now.Ticks.ToString("x");
            // The boundary is the current tick count in hex, for example 255 ticks would give
            // "ff". The same string must open and close the part that CreateBytes writes.
            wc.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);

            //上传文件的内容
            byte[] postBytes = CreateBytes(boundary, "Filedata", filePath);
            //异步上传文件
            wc.UploadDataAsync(new System.Uri(url), postBytes);
        }

        /// <summary>
        /// Builds a body with a single part: the opening boundary line, the part headers, a blank
        /// line, the raw file bytes, and then the closing boundary with its trailing dashes. The
        /// whole file is held in memory at once.
        /// </summary>
        private byte[] CreateBytes(string boundary, string fieldName, string filePath)
        {

            byte[] prefix = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            byte[] suffix = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            // filePath is written in full as the filename, including its directory part.
            byte[] header = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                "Content-Type: application/octet-stream\r\n\r\n", fieldName, filePath));

            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //开始打包
            long length = fs.Length;
            byte[] file = new byte[length];
            fs.Read(file, 0, file.Length);
            fs.Close();

            List<byte> allBytes = new List<byte>();
            allBytes.AddRange(prefix);
            allBytes.AddRange(header);
            allBytes.AddRange(file);
            allBytes.AddRange(suffix);

            return allBytes.ToArray();
        }

    }
}
