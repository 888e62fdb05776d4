/*
 * Represents one on-duty request as shown in the approval list, with a selection flag and the
 * request's dates, times and status. A second type holds the count of requests per status.
 */
using System;
using Xamarin.Forms;

namespace ZaldaTia
{
	public class OndutyApprovalItems
	{
		public bool chkbox { get; set; }
		public int ondutyID { get; set; }   
		public string levelname { get; set; }
		public string empCodeID { get; set; }
		public string empFirstname { get; set; }
		public string odEntryDate { get; set; }
		public string odfromDate { get; set; }
		public string odfromTime { get; set; }
		public string odtoDate { get; set; }
		public string odtoTime { get; set; }
		public string odStatus { get; set; }
		public string odReason { get; set; }
		public int sancAuthorityID { get; set; }
		public int responseCode { get; set; }
		public string responseMessage { get; set; }
		public Color statusColor 
		{
			get
			{
				if (odStatus == "Pending")
				{
					return Color.FromHex("#EB4149"); 
				}
				else if (odStatus == "Forwarded")
				{
					return Color.FromHex("#0085B2");
				}
				else if (odStatus == "Approved")
				{
					return Color.FromHex("#00B285");
				}
				else
				{
					return Color.Black;
				}

			}

		}
		public string Duration 
		{
			get
			{
				// Each time string is parsed with Convert.ToDateTime under the current culture and
				// reformatted as 12-hour time. For example, "14:30" becomes "02:30 PM". A null
				// time yields "12:00 AM", and text that cannot be parsed throws FormatException
				// when the property is read.
				return odfromDate + " " + Convert.ToDateTime(odfromTime).ToString("hh:mm tt") + " To "+ odtoDate + " "+ Convert.ToDateTime(odtoTime).ToString("hh:mm tt");
			}
		}
		/// <summary>
		/// Returns a file name rather than an ImageSource. Statuses other than the three listed,
		/// including null, give an empty string, so no icon is shown.
		/// </summary>
		public string StatusImage
		{
			get
			{
				if (odStatus== "Pending")
				{
					return "Pen_16x16.png";
				}
				else if (odStatus == "Forwarded")
				{
					return "Forw_16x16.png";
				}
				else if (odStatus == "Approved")
				{
					return "Appr_16x16.png";
				}
               
				return "";
			}
		}
       

	}
   	/// <summary>
   	/// Holds per-status totals, using the same three status buckets as the list items.
   	/// </summary>
   	public class OndutyApprovalItemsCount
    {
        	public int pending { get;set; }
		public int forward { get;set; }
		public int Approved { get;set; }
    }
}
