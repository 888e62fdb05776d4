/*
 * Represents one on-duty request with its dates, times, status and approver fields. Computed
 * properties derive display text, a colour and an icon from those fields. Unknown statuses fall
 * back to an orange colour and the reject icon.
 */
using Xamarin.Forms;

namespace ZaldaTia
{
	public class OnDutyItems
	{   
		public OnDutyItems ()
		{
		}
		public string Reporting_ToName { get; set; }  
		public string Leave_Sanc_AuthorityName { get; set; }
		public string Sanctioning_Comments { get; set; }
		public string Sanctioning_ApprovedDate { get; set; }
		public string ReportTo_Comments { get; set; }
		public string ReportTo_SubmitDate { get; set; }
		/// <summary>
		/// Exact, case-sensitive comparison on OndutyStatus. Null and any unlisted value get the
		/// fallback colour.
		/// </summary>
		public Color statusColor 
		{
			get
			{
				if (OndutyStatus == "Pending")
				{
					return Color.FromHex ("#dd4b39");
				}
				else if (OndutyStatus == "Forwarded")
				{
					return Color.FromHex ("#00c0ef");
				}
				else if (OndutyStatus == "Approved")
				{
					return Color.FromHex ("#00a65a");
				}

				else
				{
					return Color.FromHex ("#FF7F00");
				}
			}

		}
		/// <summary>
		/// Joins the from and to dates with " -  ", which has two spaces after the dash. The setter
		/// discards what is assigned, so a serializer writing this property has no effect on it.
		/// </summary>
		public string ondutyAppliedDate
		{
			get
			{
				return OndutyFromDate+ " -  "+OndutyToDate;
			}
			set
			{
				
			}

		}
		/// <summary>
		/// Same shape as ondutyAppliedDate, but for the times. Assigned values are likewise
		/// ignored.
		/// </summary>
		public string ondutyAppliedTime

		{
			get
			{
				return OndutyFromTime + " -  "+OndutyToTime;
			}
			set
			{

			}
		}
		public string EmployeeID { get; set; }
		public string OndutyID { get; set; }
		public string OndutyDate { get; set; }
		public string OndutyFromDate { get; set; }
		public string OndutyToDate { get; set; }
		public string OndutyFromTime { get; set; }
		public string OndutyToTime { get; set; }
		public string OndutyReason { get; set; }
		public string OndutyStatus { get; set; }
		public string Onduty_EmpName { get; set; }
		public string OndutyEmpID { get; set; }
		public int Reporting_To { get; set; }
		public string mailStatus { get; set; }
		public int Leave_Sanc_Authority { get; set; }
		/// <summary>
		/// Uses the white icon set. Every status other than the three listed, including null, shows
		/// the reject icon.
		/// </summary>
		public ImageSource statusImage {
			get {
				if (OndutyStatus == "Pending") {
					return ImageSource.FromFile ("PendingWhite.png");
				} else if (OndutyStatus == "Forwarded") {
					return ImageSource.FromFile ("ForwardedWhite.png");
				} else if (OndutyStatus == "Approved") {
					return ImageSource.FromFile ("ApprovalWhite.png");
				} else {
					return ImageSource.FromFile ("RejectWhite.png");
				}
			}
		}
		/// <summary>
		/// Read-only counterpart of ondutyAppliedDate that uses " To " as the separator. A null
		/// date appears as empty text.
		/// </summary>
		public string Duration 
		{
			get
			{
				return OndutyFromDate + " To "+ OndutyToDate;
			}
		}
	}

}
