/*
 * One walkthrough card with its own title and subtitle and two items, each with a title, subtitle,
 * description and icon. IsLastCard marks the final card.
 */
namespace PelreRio.Models
{
    public class WalkthroughItem
	{
		public string Title { get; set; }
		public string SubTitle { get; set; }
		public string FirstItemSubTitle { get; set; }
		public string FirstItemTitle { get; set; }
		public string FirstItemDescription { get; set; }
		public string FirstItemIcon { get; set; }
		public string SecondItemSubTitle { get; set; }
		public string SecondItemTitle { get; set; }
		public string SecondItemDescription { get; set; }
		public string SecondItemIcon { get; set; }
		public bool IsLastCard { get; set; }
	}
}
