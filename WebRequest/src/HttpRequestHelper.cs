/*
 * Sends HTTP requests and reads the replies as text, as JSON mapped to a type, or as a raw stream.
 * The form senders build a URL-encoded "key=value&" body, send it with a Bearer token, and read
 * the reply as UTF-8 text, which the generic overloads then parse with Json.NET. The static
 * constructor installs the certificate check and creates one shared cookie container.
 * SendFormString and both GetStream overloads attach that container, so cookies from their replies
 * go out on later calls through them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using NLog;
using WebRequest;

namespace WebRequest {

  public class HttpRequestHelper {
    static HttpRequestHelper() {
        // This replaces the certificate callback for the whole process, so it affects every
        // ServicePointManager-based request, not just this class's requests.
        ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
      cookie = new CookieContainer();
    }

    /// <summary>
    /// Returns true only when there are no SSL policy errors, so a name mismatch, a chain error or
    /// a missing certificate rejects the connection.
    /// </summary>
    protected static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
      return errors == System.Net.Security.SslPolicyErrors.None;
    }
    /// <summary>
    /// The token can be set publicly but read only from this class or its subclasses. A null token
    /// sends the header as just "Bearer ".
    /// </summary>
    public static string Token { protected get; set; }
    private static CookieContainer cookie;


    /// <summary>
    /// Calls the generic overload with T as object, so Json.NET returns its own token type for the
    /// reply.
    /// </summary>
    public static object SendForm(string url,params KeyPair[] formParam) {
      return SendForm<object>(url, formParam);
    }
    /// <summary>
    /// 已字典形式发送表单参数
    /// </summary>
    /// <param name="url"></param>
    /// <param name="dcParam"></param>
    /// <returns></returns>
    public static object SendForm(string url,Dictionary<string,string> dcParam) {
      // A null dictionary becomes a null array, and the request then goes out with an empty body.
      return SendForm(url, dcParam?.Select(c => new KeyPair(c.Key, c.Value)).ToArray());
    }
    /// <summary>
    ///发送请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="formParam"></param>
    /// <returns></returns>
    public static string SendFromString(string url,params KeyPair[] formParam) {
      // Calls the overload that takes a method, with the method fixed to POST.
      return SendFormString(url, "POST", formParam);

    }
    /// <summary>
    ///发送请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="formParam"></param>
    /// <returns></returns>
    public static string SendFormString(string url,string method, params KeyPair[] formParam) {
      
        HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
        request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + Token);
        //设置参数，并进行URL编码
        Encoding requestEncoding = Encoding.UTF8;
      byte[] bytesBody = new byte[0];
      // A null or empty parameter list leaves a zero-length body, but the request stream is still
      // opened and written.
      if (formParam != null && formParam.Length != 0) {
        StringBuilder sbBody = new StringBuilder();
        foreach (var item in formParam) {

          // WebUtility, not System.Web's HttpUtility: under Mono the latter, given non-ASCII text, swaps in
          // the web configuration and the program's appSettings (host) read as null from then on.
          // Only the value is URL-encoded. Keys go out as given, so a key holding '&' or '=' would
          // split the pair.
          sbBody.Append($"{item.key}={WebUtility.UrlEncode(item.value)}");
          // Every pair, including the last, ends with '&'. For the pairs ("a","1") and ("b","x y")
          // the body is "a=1&b=x+y&".
          sbBody.Append("&");
        }

        // Values are pure ASCII once URL-encoded. Keys are not encoded, so any non-ASCII character
        // in a key becomes '?'.
        bytesBody = Encoding.ASCII.GetBytes(sbBody.ToString());
      }


      request.CookieContainer = cookie;
        request.Method = method;
        request.ContentType = "application/x-www-form-urlencoded";
        // ContentLength has to be set before GetRequestStream, and exactly that many bytes are
        // written.
        request.ContentLength = bytesBody.Length;

        Stream stream = request.GetRequestStream();
        stream.Write(bytesBody, 0, bytesBody.Length);
        stream.Close();

        // GetResponse throws WebException for error status codes. The body is decoded as UTF-8
        // whatever charset the reply declares.
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
          using (StreamReader myStreamReader = new StreamReader(response.GetResponseStream(), requestEncoding)) {
          return myStreamReader.ReadToEnd();
          }
        }

    }
    public static string SendFormString(string url,string method,Dictionary<string,string> dcParam) {
      // Dictionary entries become pairs in enumeration order.
      return SendFormString(url, method,dcParam.Select(c => new KeyPair(c.Key, c.Value)).ToArray());
    }

    private static T SendForm<T>(string url,string method,params KeyPair[] formParam) {
      
      
      string result= SendFormString(url, method, formParam);

      // The raw reply text is logged before parsing, even though the message labels it "request".
      LogManager.GetCurrentClassLogger().Trace("url:" + url + ",method:" + method + ",request:" + result);
      try {
        // DateTimeZoneHandling.Local converts parsed dates to local time.
        return JsonConvert.DeserializeObject<T>(result,new JsonSerializerSettings {DateTimeZoneHandling=DateTimeZoneHandling.Local });
      }
      catch (Exception e) {
        // If parsing fails, the reply is logged again under the "Request" logger and the exception
        // is rethrown.
        LogManager.GetLogger("Request").Trace(result);
        throw e;
      }
    }
    public static T SendForm<T>(string url,params KeyPair[] formParam) {
      return SendForm<T>(url, "POST", formParam);
    }
    /// <summary>
    /// 已字典形式发送表单参数
    /// </summary>
    /// <param name="url"></param>
    /// <param name="dcParam"></param>
    /// <returns></returns>
    public static T SendForm<T>(string url,Dictionary<string,string> dcParam) {
      return SendForm<T>(url, "POST",dcParam?.Select(c => new KeyPair(c.Key, c.Value)).ToArray());
    }


    #region POST提交数据，并返回响应数据
    /// <summary>
    /// POST提交数据，并返回响应数据
    /// </summary>
    /// <param name="url">请求地址</param>
    /// <param name="data">请求数据</param>
    /// <returns>响应数据</returns>
    public static string SendPostData(string url,object data) {
      // The body is the JSON text of data, sent under a form-urlencoded content type with a UTF-8
      // charset.
      string dataString = JsonConvert.SerializeObject(data);
      return SendPostString(url,dataString);
    }

    public static T SendPostData<T>(string url,object data) {
      string dataString = JsonConvert.SerializeObject(data);
      return SendPostString<T>(url,dataString);
    }


    /// <summary>
    /// POST提交数据，并返回响应数据
    /// </summary>
    /// <param name="url">请求地址</param>
    /// <param name="dataString">请求数据</param>
    /// <returns>响应数据</returns>
    public static string SendPostString(string url,string dataString) {
      Encoding encoding = Encoding.UTF8;
      byte[] bytes = encoding.GetBytes(dataString);
      HttpWebRequest req = System.Net.WebRequest.Create(url) as HttpWebRequest;
      // Unlike the form senders, this request carries no cookie container.
      req.AllowAutoRedirect = true;
      req.Method = "POST";
      req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
      req.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + Token);
      req.ContentLength = bytes.Length;
      Stream reqStream = req.GetRequestStream();
      reqStream.Write(bytes, 0, bytes.Length);
      reqStream.Close();
      //HttpWebResponse为WebResponse子类
      try {
        // The response and reader are disposed, so the connection goes back to the pool.
        using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse) {
          using (StreamReader sr = new StreamReader(resp.GetResponseStream(), encoding)) {
            return sr.ReadToEnd();
          }
        }
      }
      catch (WebException e) {
        // On an HTTP error, the error body is read to its end and dropped, then the exception is
        // rethrown.
        WebResponse webResponse = e.Response;
        if (webResponse != null) {
          using (Stream errStream = webResponse.GetResponseStream()) {
            using (StreamReader sr = new StreamReader(errStream, Encoding.UTF8)) {
              sr.ReadToEnd();
            }
          }
        }
        throw e;
      }
    }

    public static T SendPostString<T>(string url,string dataString) {
      string result = SendPostString(url, dataString);
      // Unlike SendForm<T>, dates are parsed with Json.NET's default time zone handling.
      return JsonConvert.DeserializeObject<T>(result);
    }
    #endregion


    /// <summary>
    /// A plain GET with no Authorization header and no cookies. The UTF-8 reply is parsed into T.
    /// </summary>
    public static T GetData<T>(string url) {
      HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
      Encoding requestEncoding = Encoding.UTF8;

      using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
        using (StreamReader myStreamReader = new StreamReader(response.GetResponseStream(), requestEncoding)) {
          string result = myStreamReader.ReadToEnd();
          return JsonConvert.DeserializeObject<T>(result);
        }
      }
    }
    #region 请求文件流
    /// <summary>
    /// 请求文件流
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static Stream GetStream(string url) {
      // The response is not disposed here. The caller owns the returned stream and must dispose it
      // to release the connection, as DownloadImage does.
      HttpWebRequest req = System.Net.WebRequest.Create(url) as HttpWebRequest;
      req.AllowAutoRedirect = true;
      req.CookieContainer = cookie;
      req.Method = "GET";
      req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
      //HttpWebResponse为WebResponse子类
      try {
        HttpWebResponse resp = req.GetResponse() as HttpWebResponse;
        return resp.GetResponseStream();
      }
      catch (WebException e) {
        WebResponse webResponse = e.Response;
        if (webResponse != null) {
          using (Stream errStream = webResponse.GetResponseStream()) {
            using (StreamReader sr = new StreamReader(errStream, Encoding.UTF8)) {
              sr.ReadToEnd();
            }
          }
        }
        throw e;
      }


    }
    /// <summary>
    /// Posts a form body built the same way as in SendFormString, with the shared cookies but
    /// without an Authorization header, and returns the reply stream.
    /// </summary>
    public static Stream GetStream(string url,Dictionary<string,string> dcParam) {
      HttpWebRequest req = System.Net.WebRequest.Create(url) as HttpWebRequest;
      req.AllowAutoRedirect = true;
      req.CookieContainer = cookie;
      req.Method = "POST";

      KeyPair[] formParam = dcParam?.Select(c => new KeyPair(c.Key, c.Value)).ToArray();

      byte[] bytesBody = new byte[0];
      if(formParam!=null && formParam.Length != 0) {
        StringBuilder sbBody = new StringBuilder();
        foreach(var item in formParam) {

          sbBody.Append($"{item.key}={WebUtility.UrlEncode(item.value)}");
          sbBody.Append("&");
        }

        bytesBody = Encoding.ASCII.GetBytes(sbBody.ToString());
      }

      req.ContentType = "application/x-www-form-urlencoded";
      req.ContentLength = bytesBody.Length;

      // Disposing the request stream completes the body before GetResponse is called.
      using(Stream stream = req.GetRequestStream()) {
        stream.Write(bytesBody,0,bytesBody.Length);
      }



      //HttpWebResponse为WebResponse子类
      HttpWebResponse resp;
      // The stream is returned open, so the caller must dispose it.
      Stream responseStream;
      try {
         resp = req.GetResponse() as HttpWebResponse;
         responseStream = resp.GetResponseStream();
        
      }
      catch(WebException e) {
        WebResponse webResponse = e.Response;
        if(webResponse != null) {
          using(Stream errStream = webResponse.GetResponseStream()) {
            using(StreamReader sr = new StreamReader(errStream,Encoding.UTF8)) {
              sr.ReadToEnd();
            }
          }
        }
        throw e;
      }

      return responseStream;
    }
    #endregion

  }
}
