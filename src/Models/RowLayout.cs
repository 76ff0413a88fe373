/*
 * Holds one board row's settings as strings, which the converters and BoardLayout.parsed read. A
 * new row starts disabled, as left-aligned normal white text on black with zero padding and an
 * empty value.
 */
namespace PitBoardManager.Models
{
    class RowLayout
    {
        public string type { get; set; }
        public string value { get; set; }
        public string color { get; set; }
        public string bgcolor { get; set; }
        public string size { get; set; }
        public string style { get; set; }
        public string padding { get; set; }
        public string align { get; set; }
        public bool enabled { get; set; }
        public RowLayout()
        {
            enabled = false;
            type = "TXT";
            value = "";
            color = "white";
            bgcolor  = "bgblack";
            size = "normal";
            padding = "0";
            style = "regular";
            align = "left";

        }
    }
}
