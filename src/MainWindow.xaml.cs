/*
 * Drives the board over a serial link from the main window. Every operation opens the port that
 * MainViewModel.SearchPort stored in ComPort at 115200 baud, 8 data bits, no parity and one stop
 * bit. It then writes one command line, reads one reply line with a 500 ms timeout and closes the
 * port, so no connection is held between calls. Replies and exceptions set mainModelView.isSynced,
 * and any failure or missing port goes to retry. The guiLoaded, autoLoad and retryOk flags, set
 * once the window has loaded, decide which calls may touch the port, which layout edits are sent
 * and whether a failure prompts the user.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Windows;
using PitBoardManager.Models;
using PitBoardManager.ViewModels;

namespace PitBoardManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Gates the reconnect prompt: choosing Cancel sets it false so later failures stay silent.
        /// The slider, update, rotate and clear handlers set it true again.
        /// </summary>
        bool retryOk = true;
        /// <summary>
        /// On OK it rescans the ports, then pushes the current layout and then the brightness. Both
        /// of those call retry again when they fail, so the prompt keeps returning until a send
        /// gets through or the user chooses Cancel.
        /// </summary>
        void retry()
        {
            if (retryOk)
            {
                if (MessageBox.Show("RaceBoard not found. Check that the device is correctly connected and try again", "RaceBoard Manager - Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    mainModelView.SearchPort();
                    this.lay_set();
                    this.brt_set();
                }
                else
                {
                    retryOk = false;
                }
            }
        }

        /// <summary>
        /// Sends the slider value truncated to int, so 42.7 becomes CONF@BRT_42. The board counts
        /// as synced only on an exact OK reply; KO, any other text, a read timeout or an open
        /// failure leave it unsynced. Before the window has loaded it does nothing.
        /// </summary>
        void brt_set()
        {
            if (guiLoaded)
            {
                if (mainModelView.ComPort != null)
                {
                    var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                    try
                    {
                        serial.BaudRate = 115200;
                        serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                        serial.DataBits = 8;
                        serial.Handshake = System.IO.Ports.Handshake.None;

                        // Without a full line within 500 ms, ReadLine throws a TimeoutException,
                        // which the catch below handles like any other failure.
                        serial.ReadTimeout = 500;

                        serial.Open();
                        serial.WriteLine($"CONF@BRT_{(int)this.Brt_Slider.Value}");

                        var res = serial.ReadLine();
                        // Only an exact OK counts; KO and any unexpected reply lead to the same
                        // unsynced state.
                        if (res == "KO")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res != "OK")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res == "OK")
                        {
                            mainModelView.isSynced = true;
                        }
                        serial.Close();
                    }
                    catch (Exception)
                    {
                        // Close can itself throw on a port that never opened, so it is wrapped and
                        // ignored; isSynced is cleared before it so the flag is set even then.
                        try
                        {
                            mainModelView.isSynced = false;
                            serial.Close();
                        }
                        catch (Exception)
                        { }

                        retry();
                    }
                }
                else
                {
                    mainModelView.isSynced = false;
                    retry();
                }
            }
        }
        /// <summary>
        /// Asks for the board's brightness with CONF@GET_BRT and expects a bare integer line. A
        /// non-numeric reply makes int.Parse throw, which ends in the catch like a timeout. It has
        /// no guiLoaded check because it is only called from the loaded callback and force_resync.
        /// </summary>
        void brt_get()
        {
            if (mainModelView.ComPort != null)
            {
                var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                try
                {
                    serial.BaudRate = 115200;
                    serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                    serial.DataBits = 8;
                    serial.Handshake = System.IO.Ports.Handshake.None;

                    serial.ReadTimeout = 500;

                    serial.Open();
                    serial.WriteLine("CONF@GET_BRT");
                    var res = serial.ReadLine();
                    mainModelView.layout.brightness = int.Parse(res);
                    mainModelView.isSynced = true;
                    // Brightness was changed inside the existing layout object, which raises no
                    // notification, so layout is notified by hand for the bound controls to pick
                    // up the new value.
                    mainModelView.PublicNotify("layout");
                    serial.Close();
                }
                catch (Exception)
                {
                    try
                    {
                        mainModelView.isSynced = false;
                        serial.Close();
                    }
                    catch (Exception) 
                    {}
                    
                    retry();
                }
            }
            else
            {
                mainModelView.isSynced = false;
                retry();
            }
        }

        /// <summary>
        /// Reads the whole layout with CONF@GET_DATA as one line of rows separated by '$'. Each row
        /// is type@value with an optional third field of comma-separated options, and reply row i
        /// fills layout row i. A reply with more rows than the new layout holds, or a non-empty row
        /// without '@', throws and ends in the catch with nothing replaced.
        /// </summary>
        void lay_get()
        {
            if (mainModelView.ComPort != null)
            {
                var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                try
                {
                    serial.BaudRate = 115200;
                    serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                    serial.DataBits = 8;
                    serial.Handshake = System.IO.Ports.Handshake.None;

                    serial.ReadTimeout = 500;

                    serial.Open();
                    serial.WriteLine("CONF@GET_DATA");
                    var res = serial.ReadLine();
                    string[] rows = res.Split('$');

                    BoardLayout lay = new BoardLayout();
                    // Kept, or the slider would follow the new layout's default and send it to the board.
                    lay.brightness = mainModelView.layout.brightness;

                    for (int i = 0; i < rows.Length; i++)
                    {
                        // Blank or whitespace-only segments, such as the empty one after a
                        // trailing '$', are skipped but still use up an index, so that layout row
                        // keeps its defaults.
                        if (!rows[i].Trim().Equals(""))
                        {
                            lay.rows[i].type = rows[i].Split('@')[0];
                            lay.rows[i].value = rows[i].Split('@')[1].Trim();
                            // The value is stored trimmed, but this check uses the raw field. A
                            // row sent as TXT@ followed by one space keeps the layout's default
                            // enabled state, while any other value, even an empty one, enables the
                            // row.
                            if (rows[i].Split('@')[1] != " ")
                            {
                                lay.rows[i].enabled = true;
                            }
                            if (rows[i].Split('@').Length > 2)
                            {
                                // Each token is checked against the lists in this order and the
                                // first match wins: colors and bgcolors by label, the rest by
                                // value, with unknown tokens ignored. For example,
                                // TXT@12@red,bgblack,left,2 gives color red, background bgblack,
                                // align left and padding 2.
                                var options = rows[i].Split('@')[2].Split(',');
                                for (int j = 0; j < options.Length; j++)
                                {
                                    if (mainModelView.colors.Any(item => item.label == options[j]))
                                    {
                                        lay.rows[i].color = options[j];
                                    }
                                    else if (mainModelView.bgcolors.Any(item => item.label == options[j]))
                                    {
                                        lay.rows[i].bgcolor = options[j];
                                    }
                                    else if (mainModelView.align.Any(item => item.value == options[j]))
                                    {
                                        lay.rows[i].align = options[j];
                                    }
                                    else if (mainModelView.size.Any(item => item.value == options[j]))
                                    {
                                        lay.rows[i].size = options[j];
                                    }
                                    else if (mainModelView.style.Any(item => item.value == options[j]))
                                    {
                                        lay.rows[i].style = options[j];
                                    }
                                    else if (mainModelView.padding.Any(item => item.value == options[j]))
                                    {
                                        lay.rows[i].padding = options[j];
                                    }
                                }
                            }
                        }
                    }

                    // The layout is swapped only after the whole reply has parsed, so a failure
                    // midway leaves the old layout on screen.
                    mainModelView.layout = lay;
                    mainModelView.PublicNotify("layout");
                    mainModelView.isSynced = true;
                    serial.Close();
                }
                catch (Exception)
                {
                    try
                    {
                        mainModelView.isSynced = false;
                        serial.Close();
                    }
                    catch (Exception)
                    { }

                    retry();
                }
            }
            else
            {
                mainModelView.isSynced = false;
                retry();
            }
        }
        /// <summary>
        /// First refreshes the preview bindings, so layout and fullScreen update even without a
        /// connected board. It then sends layout.parsed as one line and sets isSynced from the
        /// reply in the same way as brt_set. Before loading it sends nothing, but it always ends by
        /// setting autoLoad to true.
        /// </summary>
        void lay_set()
        {
            if (guiLoaded)
            {
                mainModelView.PublicNotify("layout");
                mainModelView.PublicNotify("fullScreen");
                if (mainModelView.ComPort != null)
                {
                    var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                    try
                    {
                        serial.BaudRate = 115200;
                        serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                        serial.DataBits = 8;
                        serial.Handshake = System.IO.Ports.Handshake.None;

                        serial.ReadTimeout = 500;

                        serial.Open();
                        serial.WriteLine(mainModelView.layout.parsed);
                        var res = serial.ReadLine();
                        if (res == "KO")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res != "OK")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res == "OK")
                        {
                            mainModelView.isSynced = true;
                        }
                        serial.Close();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            mainModelView.isSynced = false;
                            serial.Close();
                        }
                        catch (Exception) 
                        {}

                        retry();
                    }
                }
                else
                {
                    mainModelView.isSynced = false;
                    retry();
                }
            }
            // After loading, this is the only place that turns autoLoad back on, so update_layout
            // sends again once clear_data or load_conf have had their layout sent.
            autoLoad = true;
        }

        private MainViewModel mainModelView;
        /// <summary>
        /// guiLoaded stays false until the Loaded-priority callback below, so slider and layout
        /// events raised while the window is being built do nothing with the port; autoLoad decides
        /// whether update_layout sends.
        /// </summary>
        bool guiLoaded, autoLoad;

        public MainWindow()
        {
            InitializeComponent();
            mainModelView = new MainViewModel();
            DataContext = mainModelView;

            // This following block will wait for the GUI to load
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                // The flags are set before any port access so the calls below, and later events,
                // pass their guiLoaded checks and retry is allowed to prompt.
                guiLoaded = autoLoad = retryOk = true;
                mainModelView.SearchPort();
                // The layout is read before brightness, so the board's brightness is the one that
                // stays.
                lay_get();
                brt_get();
            }));
        }

        /// <summary>
        /// Sends the brightness on every value change, reading it from the sender slider, with the
        /// same reply handling as brt_set. A drag can therefore open and close the port many times,
        /// each round trip bounded by the 500 ms read timeout.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            retryOk = true;
            if (guiLoaded)
            {
                if (mainModelView.ComPort != null)
                {
                    var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                    try
                    {
                        serial.BaudRate = 115200;
                        serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                        serial.DataBits = 8;
                        serial.Handshake = System.IO.Ports.Handshake.None;

                        serial.ReadTimeout = 500;

                        serial.Open();
                        serial.WriteLine($"CONF@BRT_{(int)((System.Windows.Controls.Slider)sender).Value}");
                        var res = serial.ReadLine();
                        if (res == "KO")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res != "OK")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res == "OK")
                        {
                            mainModelView.isSynced = true;
                        }
                        serial.Close();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            mainModelView.isSynced = false;
                            serial.Close();
                        }
                        catch (Exception)
                        { }

                        retry();
                    }
                }
                else
                {
                    mainModelView.isSynced = false;
                    retry();
                }
            }
        }

        /// <summary>
        /// Sends the final value once more when a drag ends, so the board gets the last slider
        /// position after the stream of ValueChanged sends.
        /// </summary>
        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            retryOk = true;
            if (guiLoaded)
            {
                if (mainModelView.ComPort != null)
                {
                    var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                    try
                    {
                        serial.BaudRate = 115200;
                        serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                        serial.DataBits = 8;
                        serial.Handshake = System.IO.Ports.Handshake.None;

                        serial.ReadTimeout = 500;

                        serial.Open();
                        serial.WriteLine($"CONF@BRT_{(int)((System.Windows.Controls.Slider)sender).Value}");
                        var res = serial.ReadLine();
                        if (res == "KO")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res != "OK")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res == "OK")
                        {
                            mainModelView.isSynced = true;
                        }
                        serial.Close();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            mainModelView.isSynced = false;
                            serial.Close();
                        }
                        catch (Exception)
                        { }

                        retry();
                    }
                }
                else
                {
                    mainModelView.isSynced = false;
                    retry();
                }
            }
        }

        /// <summary>
        /// While autoLoad is false, as it is from the start of clear_data or load_conf until their
        /// lay_set ends, calls here send nothing.
        /// </summary>
        private void update_layout(object sender, RoutedEventArgs e)
        {
            retryOk = true;
            if (autoLoad)
            {
                this.lay_set();
            }
        }

        /// <summary>
        /// Sends CONF@DISP_ROTATE. Unlike the other commands, an OK reply does not set isSynced;
        /// only KO, another reply or a failure changes it, by clearing it.
        /// </summary>
        private void rotate_layout(object sender, RoutedEventArgs e)
        {
            retryOk = true;
            if (guiLoaded)
            {
                mainModelView.PublicNotify("fullScreen");
                if (mainModelView.ComPort != null)
                {
                    var serial = new System.IO.Ports.SerialPort(mainModelView.ComPort);
                    try
                    {
                        serial.BaudRate = 115200;
                        serial.Parity = System.IO.Ports.Parity.None; serial.StopBits = System.IO.Ports.StopBits.One;
                        serial.DataBits = 8;
                        serial.Handshake = System.IO.Ports.Handshake.None;

                        serial.ReadTimeout = 500;

                        serial.Open();
                        serial.WriteLine("CONF@DISP_ROTATE");
                        var res = serial.ReadLine();
                        if (res == "KO")
                        {
                            mainModelView.isSynced = false;
                        }
                        else if (res != "OK")
                        {
                            mainModelView.isSynced = false;
                        }
                        serial.Close();
                    }
                    catch (Exception)
                    {
                        try
                        {
                            mainModelView.isSynced = false;
                            serial.Close();
                        }
                        catch (Exception)
                        { }

                        retry();
                    }
                }
                else
                {
                    mainModelView.isSynced = false;
                    retry();
                }
            }
        }

        /// <summary>
        /// Replaces the layout with a fresh BoardLayout and sends it. autoLoad is cleared first so
        /// update_layout stays idle until lay_set finishes.
        /// </summary>
        private void clear_data(object sender, RoutedEventArgs e)
        {
            retryOk = true;
            autoLoad = false;
            mainModelView.layout = new BoardLayout();
            mainModelView.PublicNotify("layout");
            this.lay_set();
        }

        /// <summary>
        /// Repeats the startup sequence: rescan, read the layout, then read the brightness. It
        /// leaves retryOk as it is, so after a cancelled prompt its failures only clear isSynced.
        /// </summary>
        private void force_resync(object sender, RoutedEventArgs e)
        {
            mainModelView.SearchPort();
            lay_get();
            brt_get();
        }

        /// <summary>
        /// Writes the current layout as JSON, using default System.Text.Json settings, to the
        /// chosen file, starting in a Templates folder under the application's base directory. Any
        /// exception shows only a generic error box.
        /// </summary>
        private void save_conf(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.InitialDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
                saveFileDialog.Title = "Save Template";
                saveFileDialog.Filter = "Panel Tamplate|*.nspt";
                saveFileDialog.FileName = "Template";
                if (saveFileDialog.ShowDialog() == true)
                {
                    var fileName = saveFileDialog.FileName;
                    var text = JsonSerializer.Serialize(mainModelView.layout);
                    System.IO.File.WriteAllText(fileName, text);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("error");
            }
        }

        /// <summary>
        /// Reads a template written by save_conf, replaces the layout and sends it through lay_set.
        /// A cancelled dialog changes nothing, and an unreadable file or invalid JSON reaches the
        /// error box before autoLoad or the layout is touched.
        /// </summary>
        private void load_conf(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.InitialDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
                openFileDialog.Title = "Open Template";
                openFileDialog.Filter = "Panel Tamplate|*.nspt";
                openFileDialog.FileName = "Template";
                if (openFileDialog.ShowDialog() == true)
                {
                    var fileName = openFileDialog.FileName;
                    var lay = JsonSerializer.Deserialize<BoardLayout>(System.IO.File.ReadAllText(fileName));
                    // Cleared only once a layout is read, since lay_set alone turns it back on.
                    autoLoad = false;
                    mainModelView.layout = lay;
                    this.lay_set();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("error");
            }
        }
    }
}
