/*
 * Loads an image from a URL through CachedImage.LoadImage and passes the resulting BitmapImage
 * unchanged to the caller's callback.
 */
using DAL;
using NLog;
using System;
using System.IO.Compression;
using System.Windows;
using System.Windows.Media.Imaging;

using SoltaTix.Apis;

namespace SoltaTix
{
    public static class KnightCore
    {

        internal static void DownloadImage(string headurl, Action<BitmapImage> callBack)
        {
            CachedImage.LoadImage(headurl, res =>
            {
                callBack(res);
            });
        }
    }

}
