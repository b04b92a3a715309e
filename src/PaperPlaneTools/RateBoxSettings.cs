/*
 * Settings holder with a single flag, UseIOSReview.
 */
namespace PaperPlaneTools
{ 
	public class RateBoxSettings
	{
		public bool UseIOSReview { get; set; }
	}
}
