/*
 * Keeps the application to a single running instance by holding a named mutex, and shuts down any
 * second launch with a warning.
 */
using System;
using System.Threading;
using System.Windows;

namespace PitBoardManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Mutex _mutex = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            _mutex = new Mutex(true, "{CD13EA06-BB29-4EC7-B88B-D9FE2B90C6B7}");
            // The first instance creates the mutex already owned, so this wait succeeds at once,
            // and one release still leaves that initial ownership held; in a second process the
            // wait fails immediately.
            if (_mutex.WaitOne(TimeSpan.Zero, true))
            {
                _mutex.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("Another instance of RaceBoard Manager is already running!", " RaceBoard Manager", MessageBoxButton.OK, MessageBoxImage.Warning);
                System.Windows.Application.Current.Shutdown();
            }
            base.OnStartup(e);
        }
    }
}
