/*
 * Holds a single status string, the only data this type carries.
 */
using Xamarin.Forms;

namespace ZaldaTia
{
	public class OndutyInsertItems
	{   
		public OndutyInsertItems ()
		{
		}
		public string status { get; set; }
	}
}
