using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SoltaTix.Controls
{
    /// <summary>
    /// An Image that plays the frames of a GIF, each for the delay the file gives it.
    /// </summary>
    public class GifImage : Image
    {
        private BitmapFrame[] frames = new BitmapFrame[0];
        private int index;
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public GifImage()
        {
            timer.Tick += (s, e) => showFrame(index + 1);
        }

        public GifImage(Stream stream) : this()
        {
            setImage(stream);
        }

        public void setImage(Stream stream)
        {
            var decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            frames = new BitmapFrame[decoder.Frames.Count];
            decoder.Frames.CopyTo(frames, 0);
            showFrame(0);
        }

        public void StartAnimate()
        {
            if (frames.Length > 1) timer.Start();
        }

        public void StopAnimate()
        {
            timer.Stop();
        }

        private void showFrame(int i)
        {
            if (frames.Length == 0) return;
            index = i % frames.Length;
            Source = frames[index];
            timer.Interval = TimeSpan.FromMilliseconds(delay(frames[index]));
        }

        /// <summary>
        /// The GIF delay is in hundredths of a second; 0 or none is played as 100 ms.
        /// </summary>
        private static int delay(BitmapFrame frame)
        {
            var metadata = frame.Metadata as BitmapMetadata;
            var value = metadata != null && metadata.ContainsQuery("/grctlext/Delay") ? metadata.GetQuery("/grctlext/Delay") : null;
            int delay = value is ushort ? (ushort)value * 10 : 0;
            return delay > 0 ? delay : 100;
        }
    }
}
