/*
 * Two plain value-and-label pairs, one holding a Color and one a string.
 */
using System.Windows.Media;

namespace PitBoardManager.Models
{
    class ColorItem
    {
        public Color value { get; set; }
        public string label { get; set; }
    }

    class GenericItem
    {
        public string value { get; set; }
        public string label { get; set; }
    }
}
