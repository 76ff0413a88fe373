/*
 * Holds a four-row board layout with a shared brightness, and serialises the enabled rows into a
 * single command string. Setting brightness raises change notifications for both brightness and
 * the derived opacity, so bindings to either refresh. noData, firstRowBorder and parsed are
 * recomputed from the rows on every read. The constructor always creates exactly four rows, which
 * the fixed indexes 0 to 3 depend on.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace PitBoardManager.Models
{
    class BoardLayout : INotifyPropertyChanged
    {
        #region Variables

        private int _brightness;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setter's bare call reports
        /// "brightness".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Properties

        public int brightness
        {
            get { return _brightness; }
            set
            {
                _brightness = value;
                NotifyPropertyChanged();
                // opacity has no setter, so its listeners learn of changes only through this
                // explicit notification.
                NotifyPropertyChanged("opacity");
            }
        }

        public double opacity
        {
            // For example, brightness 100 gives 0 and brightness 25 gives 0.75.
            get { return 1 - (brightness / 100d); }
        }

        public ObservableCollection<RowLayout> rows { get; set; }

        public BoardLayout()
        {
            // No handler can be attached yet, so no event fires here. Starting at 100 makes
            // opacity 0.
            this.brightness = 100;
            rows = new ObservableCollection<RowLayout>();
            rows.Add(new RowLayout());
            rows.Add(new RowLayout());
            rows.Add(new RowLayout());
            rows.Add(new RowLayout());
        }

        public Visibility noData
        {
            get
            {
                // Visible only when all four rows are disabled.
                if (!rows[0].enabled && !rows[1].enabled && !rows[2].enabled && !rows[3].enabled)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility firstRowBorder
        {
            get
            {
                // Visible only when row 0 is enabled and at least one later row is enabled too.
                if (rows[0].enabled)
                {
                    if (rows[1].enabled || rows[2].enabled || rows[3].enabled)
                        return Visibility.Visible;
                }
                return Visibility.Collapsed;

            }
        }

        /// <summary>
        /// Rows are joined by "$", and each row is written as type@value@settings. Text rows list
        /// color,size,style,align,bgcolor; other types list bgcolor,padding. An empty value is sent
        /// as two spaces.
        /// </summary>
        public string parsed
        {
            get
            {
                string text = "";
                if (rows[0].enabled)
                {
                    if (rows[0].type == "TXT")
                        text += rows[0].type + "@" + (rows[0].value == "" ? "  " : rows[0].value) + "@" + rows[0].color + "," + rows[0].size + "," + rows[0].style + "," + rows[0].align + "," + rows[0].bgcolor + "$";
                    else
                        text += rows[0].type + "@" + (rows[0].value == "" ? "  " : rows[0].value) + "@" + rows[0].bgcolor + "," + rows[0].padding + "$";

                    // When row 0 is the only enabled row, its trailing "$" is dropped and the
                    // other rows are left out. For example, default settings with value "P1" give
                    // "TXT@P1@white,normal,regular,left,bgblack".
                    if (!rows[1].enabled && !rows[2].enabled && !rows[3].enabled)
                        return text.Remove(text.Length - 1);
                }
                else
                {
                    // Otherwise, once any row is enabled, each disabled row becomes the
                    // placeholder "TXT@ " so all four slots stay present. For example, if only row
                    // 1 is enabled, the result is "TXT@ $" + row 1 + "$TXT@ $TXT@ ".
                    if (rows[1].enabled || rows[2].enabled || rows[3].enabled)
                        text += "TXT@ $";
                }

                if (rows[1].enabled)
                {
                    if (rows[1].type == "TXT")
                        text += rows[1].type + "@" + (rows[1].value == "" ? "  " : rows[1].value) + "@" + rows[1].color + "," + rows[1].size + "," + rows[1].style + "," + rows[1].align + "," + rows[1].bgcolor + "$";
                    else
                        text += rows[1].type + "@" + (rows[1].value == "" ? "  " : rows[1].value) + "@" + rows[1].bgcolor + "," + rows[1].padding + "$";
                }
                else
                {
                    if (rows[0].enabled || rows[2].enabled || rows[3].enabled)
                        text += "TXT@ $";
                }

                if (rows[2].enabled)
                {
                    if (rows[2].type == "TXT")
                        text += rows[2].type + "@" + (rows[2].value == "" ? "  " : rows[2].value) + "@" + rows[2].color + "," + rows[2].size + "," + rows[2].style + "," + rows[2].align + "," + rows[2].bgcolor + "$";
                    else
                        text += rows[2].type + "@" + (rows[2].value == "" ? "  " : rows[2].value) + "@" + rows[2].bgcolor + "," + rows[2].padding + "$";
                }
                else
                {
                    if (rows[0].enabled || rows[1].enabled || rows[3].enabled)
                        text += "TXT@ $";
                }

                // The last slot has no trailing "$".
                if (rows[3].enabled)
                {
                    if(rows[3].type == "TXT")
                        text += rows[3].type + "@" + (rows[3].value == "" ? "  " : rows[3].value) + "@" + rows[3].color + "," + rows[3].size + "," + rows[3].style + "," + rows[3].align + "," + rows[3].bgcolor;
                    else
                        text += rows[3].type + "@" + (rows[3].value == "" ? "  " : rows[3].value) + "@" + rows[3].bgcolor + "," + rows[3].padding;
                }
                else
                {
                    if (rows[0].enabled || rows[1].enabled || rows[2].enabled)
                        text += "TXT@ ";
                }

                // With every row disabled, nothing was appended, so the clear command is sent
                // instead.
                return text.Length != 0 ? text : "CONF@CLEAR_DATA";
            }
        }
        #endregion
    }
}
