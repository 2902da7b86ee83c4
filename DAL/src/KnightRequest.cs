/*
 * Identifies this machine to the cash API and signs the requests made under that identity. The
 * static constructor reads the processor id and loads the bound access key from accessKey.key next
 * to the executable, ignoring a key that was bound to a different processor. BindMachine gets a
 * new key from the server, rewrites that file and updates the same static state. GetData signs
 * each call with these values, and KnightRaceRequest reads the same static values for its own
 * signatures.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using WebRequest;
using System.Configuration;
using System.IO;
using System.Management;
using Newtonsoft.Json;
using Common;
using System.Security.Cryptography;
using System.Linq;
using DAL;
namespace DAL
{
    /// <summary>
    /// 网络请求类
    /// </summary>
    public class KnightRequest
    {
        static KnightRequest() 
        {
            Init();
        }
        private static void Init() 
        {
            seriaNumber = GetCPUSerialNumber();
            AccessInfo accessKeyResult = GetAccessKey();
            // Without a valid key file, accessKey stays null and cashAppId stays 0, and requests
            // are still signed with those values.
            accessKey = accessKeyResult?.accessKey;
            cashAppId = accessKeyResult?.cashAppId ?? 0;

        }
        public static AccessInfo GetAccessKey()
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accessKey.key");
            if (File.Exists(filePath))
            {
                try
                {
                    // Any failure to read, decrypt or parse the file is caught below and treated
                    // as having no key.
                    string accessKeyStr = DESEncrypt.Decrypt(File.ReadAllText(filePath));
                    var accessKeyResult = JsonConvert.DeserializeObject<AccessInfo>(accessKeyStr);
                    // A key file copied from another computer fails this check, because its stored
                    // serial differs from this processor's id.
                    if (accessKeyResult.seriaNumber != GetCPUSerialNumber()) return null;
                    return accessKeyResult;
                }
                catch
                {
                    return null;
                }
            }
            else
                return null;
        }
        /// <summary>
        /// Clears only the values in memory; the key file remains, so the next process start loads
        /// it again.
        /// </summary>
        public static void clearAccessKey() 
        {
            accessKey = null;
            cashAppId = 0;
        }
        public static string accessKey { get; private set; }
        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCPUSerialNumber()
        {
            //CPU序列号
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId  FROM Win32_PRocessor");
            // Returns the value of the first property of the first processor found, which the
            // query limits to ProcessorId. Returns null if the query finds no processor.
            foreach (ManagementObject share in searcher.Get())
            {
                foreach (PropertyData PC in share.Properties)
                {
                    return PC.Value == null ? null : PC.Value.ToString();
                }

            }
            return null;
        }
        internal static int cashAppId
        {
            get;
            private set;
        }

        internal static string seriaNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// 服务器地址 
        /// </summary>
        private static string host
        {
            get
            {
                return Path.Combine(ConfigurationManager.AppSettings["host"], "CashAPI");
            }
        }

        public static string BindMachine(string bindingKey)
        {
            // This URL carries no timestamp or sign; only the binding key and the serial number
            // are posted.
            string url = Path.Combine(ConfigurationManager.AppSettings["host"], "CashAPI", "BindMachine");
            Dictionary<string, string> dcParams = new Dictionary<string, string>();
            dcParams.Add("bindingKey", bindingKey);
            dcParams.Add("seriaNumber", seriaNumber);

            BindMachineResult httpResult = HttpRequestHelper.SendForm<BindMachineResult>(url, dcParams);
            if (httpResult.status > 0)
            {
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accessKey.key");
                // The old file is removed first, then the encrypted JSON of the new key, id and
                // serial is written; GetAccessKey reads it back at the next start.
                if (File.Exists(filePath)) File.Delete(filePath);
                File.WriteAllText(filePath, DESEncrypt.Encrypt(JsonConvert.SerializeObject(new AccessInfo { accessKey = httpResult.accessKey, cashAppId = httpResult.id, seriaNumber = seriaNumber })));
                accessKey = httpResult.accessKey;
                cashAppId = httpResult.id;
                return httpResult.accessKey;
            }
            else
            {
                throw new KnightException(httpResult.status, httpResult.message);
            }
        }
        /// <summary>
        /// 以表单的形式请求
        /// </summary>
        /// <param name="method"></param>
        /// <param name="dcParams"></param>
        /// <returns></returns>
        public static T GetData<T>(string method, Dictionary<string, string> dcParams = null)
            where T : Model.CallResult
        {
            string url = getMethodUrl(method, dcParams);
            T httpResult = HttpRequestHelper.SendForm<T>(url, dcParams);
            if (httpResult.status > 0) return httpResult;
            // Statuses of -10000 or lower raise KnightCodeInvalidException, and other statuses of
            // zero or below raise KnightException. For example, -10001 takes the first path and 0
            // the second.
            if (httpResult.status <= -10000) throw new KnightCodeInvalidException(httpResult.status, httpResult.message);
            throw new KnightException(httpResult.status, httpResult.message);  
        }
        private static string getMethodUrl(string method, Dictionary<string, string> dcParams)
        {
            long timespan = DateTime.Now.Ticks;
            string sign = createSign(timespan, dcParams);
            return string.Format("{0}/{1}?timespan={2}&cashAppId={3}&sign={4}", host, method, timespan, cashAppId, sign);
        }        
        /// <summary>
        /// Uses the same scheme as KnightRaceRequest.createGlobalSign: entries sorted by key,
        /// joined as key then value, hashed with MD5 over UTF-8 and returned as uppercase hex. The
        /// fields posted in the body are part of the hash, so the body and the sign must come from
        /// the same dictionary.
        /// </summary>
        private static string createSign(long timespan, Dictionary<string, string> datas)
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
    }


    /// <summary>
    /// Reply to BindMachine; its id is stored as cashAppId.
    /// </summary>
    public class BindMachineResult : Model.CallResult
    {
        public string accessKey { get; set; }

        public int id { get; set; }
    }

    /// <summary>
    /// The content stored encrypted in accessKey.key; seriaNumber ties the key to the processor
    /// that bound it.
    /// </summary>
    public class AccessInfo 
    {
        public string accessKey { get; set; }

        public int cashAppId { get; set; }

        public string seriaNumber { get; set; }
    }
}
