using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Downloads Files over HTTP into LocalDirectory on a background worker. Started is raised by
    /// Start; ProgressChanged, FileDownloadSucceeded and Completed are raised on the thread that
    /// called Start. Completed comes at the end in every case, after FileDownloadSucceeded when
    /// every file came down whole.
    /// </summary>
    public class FileDownloader : IDisposable
    {
        /// <summary>
        /// A file to download; it is saved under the last segment of its URL.
        /// </summary>
        public class FileInfo
        {
            public FileInfo(string url)
            {
                Url = url;
                Name = Path.GetFileName(new Uri(url).LocalPath);
            }

            public string Url { get; private set; }

            public string Name { get; private set; }
        }

        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

        // Reset while paused; the worker waits on it between reads.
        private readonly ManualResetEvent _running = new ManualResetEvent(true);

        private long _totalProgress;

        public FileDownloader()
        {
            Files = new List<FileInfo>();
            _worker.DoWork += Download;
            _worker.ProgressChanged += delegate { Raise(ProgressChanged); };
            _worker.RunWorkerCompleted += DownloadFinished;
        }

        public event EventHandler Started;
        public event EventHandler ProgressChanged;
        public event EventHandler FileDownloadSucceeded;
        public event EventHandler Completed;

        public List<FileInfo> Files { get; private set; }

        public string LocalDirectory { get; set; }

        /// <summary>
        /// When set, the sizes of all files are asked for before the download starts, so
        /// TotalPercentage is right from the start.
        /// </summary>
        public bool SupportsProgress { get; set; }

        /// <summary>
        /// Whether Stop also removes the files that were already down. A partly downloaded file
        /// is always removed.
        /// </summary>
        public bool DeleteCompletedFilesAfterCancel { get; set; }

        public bool IsBusy { get { return _worker.IsBusy; } }

        public bool IsPaused { get; private set; }

        public long TotalProgress { get { return Interlocked.Read(ref _totalProgress); } }

        public long TotalSize { get; private set; }

        /// <summary>
        /// Bytes a second, over the time spent downloading (pauses left out).
        /// </summary>
        public int DownloadSpeed { get; private set; }

        /// <summary>
        /// NaN while the total size is unknown.
        /// </summary>
        public double TotalPercentage()
        {
            return TotalSize > 0 ? 100.0 * TotalProgress / TotalSize : double.NaN;
        }

        public static string FormatSizeDecimal(long bytes)
        {
            string[] units = { "B", "kB", "MB", "GB", "TB" };
            double size = bytes;
            int unit = 0;
            for (; size >= 1000 && unit < units.Length - 1; unit++)
                size /= 1000;
            return string.Format("{0:0.#} {1}", size, units[unit]);
        }

        public void Start()
        {
            if (_worker.IsBusy) return;
            _totalProgress = 0;
            TotalSize = 0;
            DownloadSpeed = 0;
            Resume();
            Raise(Started);
            _worker.RunWorkerAsync();
        }

        public void Pause()
        {
            if (!_worker.IsBusy) return;
            IsPaused = true;
            _running.Reset();
        }

        public void Resume()
        {
            IsPaused = false;
            _running.Set();
        }

        public void Stop()
        {
            if (!_worker.IsBusy) return;
            _worker.CancelAsync();
            Resume();
        }

        public void Dispose()
        {
            Stop();
            _worker.Dispose();
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void Download(object sender, DoWorkEventArgs e)
        {
            if (SupportsProgress)
            {
                foreach (FileInfo file in Files)
                {
                    WebRequest request = WebRequest.Create(file.Url);
                    request.Method = "HEAD";
                    using (WebResponse response = request.GetResponse())
                        TotalSize += Math.Max(0, response.ContentLength);
                }
            }

            var downloaded = new List<string>();
            var watch = new Stopwatch();
            foreach (FileInfo file in Files)
            {
                string path = Path.Combine(LocalDirectory, file.Name);
                try
                {
                    e.Cancel = !DownloadFile(file, path, watch);
                }
                catch
                {
                    File.Delete(path);
                    throw;
                }
                if (e.Cancel)
                {
                    File.Delete(path);
                    if (DeleteCompletedFilesAfterCancel) downloaded.ForEach(File.Delete);
                    return;
                }
                downloaded.Add(path);
            }
        }

        /// <summary>
        /// Returns false when Stop cancelled the download; throws when the file did not come down
        /// whole.
        /// </summary>
        private bool DownloadFile(FileInfo file, string path, Stopwatch watch)
        {
            using (WebResponse response = WebRequest.Create(file.Url).GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(path))
            {
                if (!SupportsProgress) TotalSize += Math.Max(0, response.ContentLength);
                var buffer = new byte[65536];
                long length = 0;
                watch.Start();
                for (int read; (read = input.Read(buffer, 0, buffer.Length)) > 0; )
                {
                    if (!_running.WaitOne(0))
                    {
                        watch.Stop();
                        _running.WaitOne();
                        watch.Start();
                    }
                    if (_worker.CancellationPending) return false;
                    output.Write(buffer, 0, read);
                    length += read;
                    Interlocked.Add(ref _totalProgress, read);
                    DownloadSpeed = (int)(TotalProgress / Math.Max(watch.Elapsed.TotalSeconds, 0.001));
                    _worker.ReportProgress(0);
                }
                watch.Stop();
                if (response.ContentLength >= 0 && length != response.ContentLength)
                    throw new IOException("The download of " + file.Url + " ended after " + length + " of " + response.ContentLength + " bytes.");
            }
            return true;
        }

        private void DownloadFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            IsPaused = false;
            if (e.Error == null && !e.Cancelled) Raise(FileDownloadSucceeded);
            Raise(Completed);
        }
    }
}
