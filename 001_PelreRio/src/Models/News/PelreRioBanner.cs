/*
 * Banner display data: three text labels, two System.Drawing colors, an icon source, a command
 * parameter string and a flag for showing the command arrow.
 */
using System.Drawing;

namespace PelreRio.Models.News
{
    public class PelreRioBanner
    {
        public string UpperLabel { get; set; }

        public string MiddleLabel { get; set; }

        public string FooterLabel { get; set; }

        public Color PrimaryColor { get; set; }

        public Color SecundaryColor { get; set; }

        public string IconSource { get; set; }

        public string CommandParameter { get; set; }

        public bool HasCommandArrow { get; set; }
    }
}
