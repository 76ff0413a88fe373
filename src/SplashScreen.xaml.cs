using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace PitBoardManager
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        System.Windows.Threading.DispatcherTimer closeTimer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer progressTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Shows the splash for 3 s while the progress bar grows 8 px per 10 ms tick, then opens
        /// the main window.
        /// </summary>
        public SplashScreen()
        {
            InitializeComponent();
            Version.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            closeTimer.Tick += new EventHandler(close_splash);
            closeTimer.Interval = new TimeSpan(0, 0, 3);
            closeTimer.Start();

            progressTimer.Tick += new EventHandler(grow_progress);
            progressTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            progressTimer.Start();
        }

        private void close_splash(object sender, EventArgs e)
        {
            MainWindow w = new MainWindow();
            w.Show();
            w.Activate();
            // Toggling Topmost brings the new window to the front without leaving it always on
            // top.
            w.Topmost = true;  // important
            w.Topmost = false; // important
            w.Focus();         // important
            // Stopped so a later tick cannot open a second main window, and the progress bar
            // stops growing on the closed splash.
            closeTimer.Stop();
            progressTimer.Stop();
            this.Close();
        }

        private void grow_progress(object sender, EventArgs e)
        {
            progres.Width += 8;
        }
    }
}
