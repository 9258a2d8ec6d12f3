using System.Threading;
using System.Windows;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Interaction logic for App.xaml.
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Mutex to prevent multi-instance.
        /// </summary>
        protected static Mutex Mutex;

        /// <summary>
        /// OnStartup method override for multi-instance prevention.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;
            // Without a Global\ prefix this name is per session. The static field keeps the owned
            // mutex alive while this instance runs.
            Mutex = new Mutex(true, "FusionDownloader", out createdNew);

            if (!createdNew)
            {
                Current.Shutdown();
            }

            base.OnStartup(e);
        }
    }
}
