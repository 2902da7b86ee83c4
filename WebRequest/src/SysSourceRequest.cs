using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using NLog;

namespace WebRequest {
  /// <summary>
  /// 系统资源文件
  /// </summary>
  public class SysSourceRequest {
    /// <summary>
    /// Read from app settings on every access. It must end with '/', because the paths below are
    /// appended straight onto it.
    /// </summary>
    public static string Host {
      get {
        return ConfigurationManager.AppSettings["host"];
      }
    }

    public static string Server_Thumbnails => Host+ "thumbnails/";
    public static string Server_Image => Host+ "imagePath/";

    /// <summary>
    /// 异步下载文件
    /// </summary>
    /// <param name="uri"></param>
    /// <param name="localPath"></param>
    public async static void DownloadThumbnailsAsync(string uri,string localPath,Action<BitmapImage> callback) {
      // async void: the caller cannot await this or catch its errors. The callback gets null if
      // the download failed. It runs on the captured context, which is the UI thread when called
      // from there.
      BitmapImage img = await Task.Factory.StartNew(() => DownloadImage(Server_Thumbnails+uri,localPath));

      if(callback != null) callback(img);



    }

    private static bool isAbsolute(string url) {
      if(url == null) return false;

      if
          (
              url.StartsWith("http:", StringComparison.OrdinalIgnoreCase)
              ||
              url.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
          )
        return true;

      return false;
    }

    /// <summary>
    /// 异步下载图片
    /// </summary>
    /// <param name="uri">
    ///   <para>绝对路径，以http或https开头，则下载绝对路径图片</para>
    ///   <para>相对路径，则用Server_Image拼接uri下载服务器图片</para>
    /// </param>
    /// <param name="localPath"></param>
    public async static void DownloadImageAsync(string uri,string localPath,Action<BitmapImage> callback) {
      string url = uri;
      // Only URLs starting with "http:" or "https:" are used as given. Anything else, including
      // null, is put after Server_Image.
      if(!isAbsolute(url)) url = Server_Image+uri;


      BitmapImage img = await Task.Factory.StartNew(() => DownloadImage(url,localPath));

      if(callback != null) callback(img);



    }



    public static BitmapImage DownloadImage(string url,string localPath) {
      try {
        if(url != null && url.StartsWith(@"https:\")) {
          url = url.Replace(@"https:\","https://");
          url = url.Replace(@"\","/");
        }

        LogManager.GetCurrentClassLogger().Trace("开始下载图片："+url);
        // The stream and the Bitmap are disposed when the method ends. System.Drawing needs the
        // stream to stay open for the Bitmap's whole life, which ends here.
        using Stream stream = HttpRequestHelper.GetStream(url);

        //  全部流 转为图片
        using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);




        //  设置保存路径
        if(localPath != null) {
          // Creates any missing folders. The file is always written as PNG, whatever its
          // extension.
          FileInfo info = new FileInfo(localPath);
          if(!info.Directory.Exists)
            info.Directory.Create();

          //  保存
          bitmap.Save(localPath,System.Drawing.Imaging.ImageFormat.Png);
        }

        BitmapImage image = new BitmapImage();

        using(MemoryStream ms = new MemoryStream()) {
          bitmap.Save(ms,System.Drawing.Imaging.ImageFormat.Png);
          // Saving leaves the position at the end; the image is decoded from the start.
          ms.Position = 0;
          image.BeginInit();
          image.StreamSource = ms;
          // With OnLoad, the pixels are decoded during EndInit, so disposing the MemoryStream
          // afterwards is fine.
          image.CacheOption = BitmapCacheOption.OnLoad;

          image.EndInit();
          // Freezing lets the image cross from the worker thread to the UI thread.
          image.Freeze();
        }

        return image;
      }
      catch(Exception e) {
        LogManager.GetCurrentClassLogger().Error(e,"图片下载失败");
        // Any failure, including a bad URL, HTTP error, bad image or save error, is logged and
        // turned into null.
        return null;
      }
    }
  }
}
