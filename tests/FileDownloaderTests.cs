/*
 * Drives FileDownloader against an HttpListener on a loopback port inside the same process. Each
 * test gets a new server, a new folder and a downloader with SupportsProgress on, and Add both
 * serves a file and queues it for download. The downloader's events are recorded in arrival order.
 * Completed sets _completed, which every test waits on before it checks the saved files and the
 * event sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvlaTra.FusionDownloader;
using Xunit;

public class FileDownloaderTests : IDisposable
{
    readonly HttpListener _server = new HttpListener();
    readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
    readonly string _url;
    readonly string _folder = Helpers.NewFolder();
    readonly SynchronizationContext _context = SynchronizationContext.Current;
    readonly FileDownloader _downloader;
    readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
    readonly List<string> _events = new List<string>();

    public FileDownloaderTests()
    {
        // Port 0 makes the system pick a free port, and the TcpListener is stopped right away so
        // the HttpListener can bind that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        _url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        _server.Prefixes.Add(_url);
        _server.Start();
        new Thread(Serve) { IsBackground = true }.Start();

        // Without a window the downloader's events come on pool threads.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        _downloader = new FileDownloader { LocalDirectory = _folder, SupportsProgress = true };
        _downloader.Started += delegate { Record("Started"); };
        _downloader.ProgressChanged += delegate { Record("ProgressChanged"); };
        _downloader.FileDownloadSucceeded += delegate { Record("FileDownloadSucceeded"); };
        _downloader.Completed += delegate { Record("Completed"); _completed.Set(); };
    }

    public void Dispose()
    {
        _downloader.Dispose();
        _server.Close();
        SynchronizationContext.SetSynchronizationContext(_context);
    }

    void Record(string name)
    {
        // Handlers run on pool threads while the test thread reads, so every access to _events
        // goes under this lock.
        lock (_events) _events.Add(name);
    }

    /// <summary>
    /// Returns a copy without ProgressChanged, whose count depends on how the data arrives in
    /// chunks.
    /// </summary>
    string[] Events { get { lock (_events) return _events.Where(e => e != "ProgressChanged").ToArray(); } }

    /// <summary>
    /// Serves _files in 64 KB pieces, slowly for names that start with "slow".
    /// </summary>
    void Serve()
    {
        while (_server.IsListening)
        {
            HttpListenerContext context;
            try { context = _server.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    byte[] data;
                    if (!_files.TryGetValue(context.Request.Url.AbsolutePath, out data))
                    {
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        // The length header also goes out for HEAD, which is how the downloader's
                        // size pass learns each file's size; the loop writes a body only for GET.
                        context.Response.ContentLength64 = data.Length;
                        for (int at = 0; context.Request.HttpMethod == "GET" && at < data.Length; at += 65536)
                        {
                            // At 40 ms per 64 KB piece, a 1,000,000-byte slow.bin takes 16 pieces
                            // (about 0.64 s) and a 3,000,000-byte one takes 46 pieces (about 1.8
                            // s), so Pause and Stop land mid-file.
                            if (context.Request.Url.AbsolutePath.StartsWith("/slow")) Thread.Sleep(40);
                            context.Response.OutputStream.Write(data, at, Math.Min(65536, data.Length - at));
                        }
                    }
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The downloader went away.
                }
            });
        }
    }

    byte[] Add(string name, int length)
    {
        byte[] data = Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();
        _files["/" + name] = data;
        _downloader.Files.Add(new FileDownloader.FileInfo(_url + name));
        return data;
    }

    void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
        Assert.True(condition());
    }

    [Fact]
    public void FileComesDownWhole()
    {
        byte[] data = Add("update.bin", 300000);
        _downloader.Start();
        Assert.True(_completed.Wait(20000));
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(_folder, "update.bin")));
        Assert.Equal(new[] { "Started", "FileDownloadSucceeded", "Completed" }, Events);
        Assert.Contains("ProgressChanged", _events);
        // 300000 of 300000 bytes gives 100. TotalSize comes from the HEAD pass alone, since
        // SupportsProgress keeps DownloadFile from adding the size again.
        Assert.Equal(100, _downloader.TotalPercentage());
        Assert.Equal(data.Length, _downloader.TotalSize);
    }

    [Fact]
    public void MissingFileEndsWithoutSuccess()
    {
        Add("update.bin", 1000);
        // missing.bin gets a 404 during the HEAD pass, which runs before any file is fetched. The
        // worker therefore fails, FileDownloadSucceeded is not raised, and update.bin is never
        // saved.
        _downloader.Files.Add(new FileDownloader.FileInfo(_url + "missing.bin"));
        _downloader.Start();
        Assert.True(_completed.Wait(20000));
        Assert.Equal(new[] { "Started", "Completed" }, Events);
        Assert.False(File.Exists(Path.Combine(_folder, "missing.bin")));
    }

    [Fact]
    public void PausedDownloadHoldsAndResumes()
    {
        byte[] data = Add("slow.bin", 1000000);
        _downloader.Start();
        WaitFor(() => _downloader.TotalProgress > 0);
        _downloader.Pause();
        // A chunk already past the wait when Pause is called is still written and counted, so this
        // sleep lets it land before held is taken.
        Thread.Sleep(300);
        long held = _downloader.TotalProgress;
        Thread.Sleep(300);
        Assert.True(_downloader.IsPaused);
        Assert.Equal(held, _downloader.TotalProgress);
        Assert.False(_completed.IsSet);

        _downloader.Resume();
        Assert.True(_completed.Wait(20000));
        Assert.Equal(new[] { "Started", "FileDownloadSucceeded", "Completed" }, Events);
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(_folder, "slow.bin")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StopEndsTheDownloadAndKeepsWhatIsDownUnlessAsked(bool deleteCompleted)
    {
        byte[] first = Add("first.bin", 1000);
        Add("slow.bin", 3000000);
        _downloader.DeleteCompletedFilesAfterCancel = deleteCompleted;
        _downloader.Start();
        // More than first.bin's 1000 bytes means first.bin is saved whole and slow.bin is under
        // way. Stop then cancels inside slow.bin, which is deleted, while first.bin is deleted
        // only when DeleteCompletedFilesAfterCancel is set.
        WaitFor(() => _downloader.TotalProgress > first.Length);
        _downloader.Stop();
        Assert.True(_completed.Wait(20000));
        Assert.Equal(new[] { "Started", "Completed" }, Events);
        Assert.Equal(!deleteCompleted, File.Exists(Path.Combine(_folder, "first.bin")));
        Assert.False(File.Exists(Path.Combine(_folder, "slow.bin")));
    }
}
