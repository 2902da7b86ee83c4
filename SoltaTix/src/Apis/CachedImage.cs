/*
 * Loads an image for a callback, either straight from an http or https address or, for a
 * site-relative path, from a cache folder under the working directory, with a download into that
 * cache on a miss. A null or empty path falls back to a default image path, which then follows the
 * relative route. The callback always receives the BitmapImage rather than a return value.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;

namespace SoltaTix.Apis
{
    /// <summary>
    /// 数据请求类的拓展方法
    /// 动态 媒体 文件 请求
    /// </summary>
    public static class CachedImage
    {
        /// <summary>
        /// 判断是否URL图片
        /// </summary>
        /// <param name="url">链接</param>
        /// <returns>是否是远程url地址</returns>
        private static bool isAbsolute(string url)
        {
            if (url == null) return false;
            if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <param name="url">
        /// 1. /webonline/files/avatar/59150000cf82e7ea.png
        /// 2. http://localhost/webonline/files/avatar/59150000cf82e7ea.png?timestamp=13123123
        /// 3. https://localhost/webonline/files/avatar/59150000cf82e7ea.png?timestamp=13123123
        /// </param>
        public static void LoadImage(string url, Action<BitmapImage> action)
        {
            // The fallback path is relative, so it is looked up in the cache and downloaded like
            // any other relative path.
            if (string.IsNullOrEmpty(url))
                url = "/resources/defaultImage.jpg";
            //拿出文件名称
            string filename = isAbsolute(url) ? null : Path.GetFileName(url);
            //拿出目录名称
            string dirname = isAbsolute(url) ? null : Path.GetDirectoryName(url);
            //组织出请求路径
            string request_url = string.Format("{0}/{1}", dirname, filename);
            //本地缓存路径
            string local_path = Environment.CurrentDirectory + "/cache" + request_url;
            //如果包含域名
            if (isAbsolute(url))
            {
                //执行下载
                WebRequest.SysSourceRequest.DownloadImageAsync(url, null, (res) =>
                {
                    action(res);
                });
            }
            else
            {
                //判断本地文件有缓存
                if (File.Exists(local_path))
                {
                    // A cache hit invokes the callback before LoadImage returns. The other two
                    // branches invoke it only from the download's own callback.
                    action(new BitmapImage(new Uri(local_path)));
                }
                else
                {
                    //执行下载
                    WebRequest.SysSourceRequest.DownloadImageAsync(request_url, local_path, (res) =>
                    {
                        action(res);
                    });
                }
            }
        }
    }
}
