/*
 * News card content: left and right images, a title, a body, call-to-action text and the ICommand
 * it runs.
 */
using System.Windows.Input;

namespace PelreRio.Models
{
    public class PelreRioNews
    {
        public string LeftImage { get; set; }
        public string RightImage { get; set; }
        public string CardTitle { get; set; }
        public string CardContent { get; set; }
        public string CTAText { get; set; }
        public ICommand CTACommand { get; set; }
    }
}
