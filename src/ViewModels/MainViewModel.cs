/*
 * Holds the state the main window binds to and shares with its serial code: the port of the
 * connected board, the sync flag, the current BoardLayout and the option lists for the pickers.
 * The same lists are the vocabulary lay_get uses to sort option tokens from the board into colors,
 * alignment, size, style and padding. SearchPort finds the board by probing every serial port, and
 * the window calls it at startup and whenever the user retries or resyncs. Changes reach the view
 * through PropertyChanged, raised by the setters or, for in-place edits and the derived
 * fullScreen, by PublicNotify.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Text.Json;

using System.Windows.Media;
using System.Windows;

using PitBoardManager.Models;

namespace PitBoardManager.ViewModels
{
    class MainViewModel : INotifyPropertyChanged
    {
        private bool _isSynced;
        #region "INotifyPropertyChanged Implementation"
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The caller's member name is filled in by default, but the setters here pass explicit
        /// names. With no subscribers the event is null and nothing is raised.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Lets the window raise a change for properties that have no setter call to do it, such as
        /// layout after an in-place edit or the computed fullScreen.
        /// </summary>
        public void PublicNotify(string str)
        {
            NotifyPropertyChanged(str);
        }
        #endregion

        #region Bindings
        /// <summary>
        /// Null until SearchPort finds a board, and every serial call in the window checks it
        /// first. A scan that finds nothing leaves the previous value in place.
        /// </summary>
        public string ComPort { get; set; }

        public bool isSynced
        {
            get { return _isSynced; }
            set
            {
                _isSynced = value;
                NotifyPropertyChanged("isSynced");
            }
        }

        private BoardLayout _layout { get; set; }
        /// <summary>
        /// Notifies only when the whole layout object is replaced; edits to its rows or brightness
        /// need PublicNotify("layout").
        /// </summary>
        public BoardLayout layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                NotifyPropertyChanged("layout");
            }
        }
        #endregion

        #region Lists

        /// <summary>
        /// lay_get matches colors and bgcolors by label and the other lists by value when it reads
        /// options from the board.
        /// </summary>
        public ObservableCollection<ColorItem> colors { get; set; }
        public ObservableCollection<ColorItem> bgcolors { get; set; }
        public ObservableCollection<GenericItem> types { get; set; }
        public ObservableCollection<GenericItem> align { get; set; }
        public ObservableCollection<GenericItem> size { get; set; }
        public ObservableCollection<GenericItem> style { get; set; }
        public ObservableCollection<GenericItem> padding { get; set; }
        public ObservableCollection<GenericItem> images { get; set; }
        public ObservableCollection<GenericItem> flags { get; set; }

        #endregion

        /// <summary>
        /// Visible only for a lone picture: row 0 enabled with type IMG or FLG, and rows 1 to 3
        /// disabled. For example, row 0 FLG enabled with every other row disabled gives Visible,
        /// while enabling row 2 gives Hidden. It reads rows 0 to 3, so layout must be set and hold
        /// at least four rows.
        /// </summary>
        public Visibility fullScreen
        {
            get
            {
                if ((layout.rows[0].type == "IMG" || layout.rows[0].type == "FLG") && layout.rows[0].enabled && !layout.rows[1].enabled && !layout.rows[2].enabled && !layout.rows[3].enabled)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public MainViewModel()
        {
            ComPort = null;
            isSynced = false;

            colors = new ObservableCollection<ColorItem>();
            bgcolors = new ObservableCollection<ColorItem>();
            types = new ObservableCollection<GenericItem>();
            align = new ObservableCollection<GenericItem>();
            size = new ObservableCollection<GenericItem>();
            style = new ObservableCollection<GenericItem>();
            padding = new ObservableCollection<GenericItem>();
            flags = new ObservableCollection<GenericItem>();
            images = new ObservableCollection<GenericItem>();

            colors.Add(new ColorItem() { value = Color.FromRgb(0, 255, 0), label = "green" });
            colors.Add(new ColorItem() { value = Color.FromRgb(255, 0, 0), label = "red" });
            colors.Add(new ColorItem() { value = Color.FromRgb(0, 0, 255), label = "blue" });
            colors.Add(new ColorItem() { value = Color.FromRgb(255, 255, 0), label = "yellow" });
            colors.Add(new ColorItem() { value = Color.FromRgb(255, 255 ,255), label = "white" });
            colors.Add(new ColorItem() { value = Color.FromRgb(64, 64, 64), label = "gray" });
            colors.Add(new ColorItem() { value = Color.FromRgb(0, 0, 0), label = "black" });

            // The bg prefix keeps these labels distinct from the foreground colors, so each option
            // token from the board resolves to only one of the two lists.
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(0, 255, 0), label = "bggreen" });
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(255, 0, 0), label = "bgred" });
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(0, 0, 255), label = "bgblue" });
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(255, 255, 0), label = "bgyellow" });
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(255, 255, 255), label = "bgwhite" });
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(64, 64, 64), label = "bggray" });
            bgcolors.Add(new ColorItem() { value = Color.FromRgb(0, 0, 0), label = "bgblack" });

            types.Add(new GenericItem() { value = "TXT", label = "Text" });
            types.Add(new GenericItem() { value = "FLG", label = "Flag" });
            types.Add(new GenericItem() { value = "IMG", label = "Image" });

            align.Add(new GenericItem() { value = "center", label = "Center" });
            align.Add(new GenericItem() { value = "left", label = "Left" });
            align.Add(new GenericItem() { value = "right", label = "Right" });

            size.Add(new GenericItem() { value = "normal", label = "Normal" });
            size.Add(new GenericItem() { value = "small", label = "Small" });

            style.Add(new GenericItem() { value = "regular", label = "Regular" });
            style.Add(new GenericItem() { value = "bold", label = "Bold" });
            style.Add(new GenericItem() { value = "italic", label = "Italic" });

            // Padding values are the strings "0" to "9", compared as text against the board's
            // option tokens.
            padding.Add(new GenericItem() { value = "0", label = "0" });
            padding.Add(new GenericItem() { value = "1", label = "1" });
            padding.Add(new GenericItem() { value = "2", label = "2" });
            padding.Add(new GenericItem() { value = "3", label = "3" });
            padding.Add(new GenericItem() { value = "4", label = "4" });
            padding.Add(new GenericItem() { value = "5", label = "5" });
            padding.Add(new GenericItem() { value = "6", label = "6" });
            padding.Add(new GenericItem() { value = "7", label = "7" });
            padding.Add(new GenericItem() { value = "8", label = "8" });
            padding.Add(new GenericItem() { value = "9", label = "9" });

            var imagespath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets/PanelResources/images/list.json");
            // Replaces the empty collection created above with the list read from a JSON file
            // under the application's base directory; a missing or malformed file makes the
            // constructor throw.
            images = JsonSerializer.Deserialize<ObservableCollection<GenericItem>>(File.ReadAllText(imagespath));

            flags.Add(new GenericItem() { value = "BLACK", label = "Black" });
            flags.Add(new GenericItem() { value = "blue", label = "Blue" });
            flags.Add(new GenericItem() { value = "CHK", label = "Chequered " });
            flags.Add(new GenericItem() { value = "CODE60", label = "Code 60" });
            flags.Add(new GenericItem() { value = "FCY", label = "FCY" });
            flags.Add(new GenericItem() { value = "GREEN", label = "Green" });
            flags.Add(new GenericItem() { value = "OIL", label = "Oil" });
            flags.Add(new GenericItem() { value = "RED", label = "Red" });
            flags.Add(new GenericItem() { value = "SC", label = "SC" });
            flags.Add(new GenericItem() { value = "WHITE", label = "White" });
            flags.Add(new GenericItem() { value = "YELLOW", label = "Yellow" });

            // Assigned last through the setter, so bindings get a layout notification once the
            // option lists are filled.
            layout = new BoardLayout();
        }

        /// <summary>
        /// Tries each port in the order GetPortNames returns them. For each one it sends
        /// CONF@VERSION and waits up to 2000 ms for a line, and the first reply starting with
        /// PITBOARD@ sets ComPort and returns true. It returns false when no port answers so. Each
        /// silent port can cost about two seconds, so three of them delay the scan by roughly six.
        /// </summary>
        public bool SearchPort()
        {
            var list = SerialPort.GetPortNames();
            foreach (var port in list)
            {
                var serial = new SerialPort(port);
                serial.BaudRate = 115200;
                serial.Parity = Parity.None;
                serial.StopBits = StopBits.One;
                serial.DataBits = 8;
                serial.Handshake = Handshake.None;
                serial.ReadTimeout = 2000;
                try
                {
                    serial.Open();
                    serial.WriteLine("CONF@VERSION");
                    var res = serial.ReadLine();
                    if (res.StartsWith("PITBOARD@"))
                    {
                        ComPort = port;
                        serial.Close();

                        return true;
                    }
                    else
                    {
                        serial.Close();
                    }
                }
                catch (Exception) 
                {
                    try
                    {
                        serial.Close();
                    } 
                    catch (Exception) 
                    { }
                }
            }
            return false;
        }
    }
}
