/*
 * Holds one leave request row for the approval screens, plus a small count type. Two computed
 * properties turn the LeaveStatus text into an icon and a colour for display.
 */
using Xamarin.Forms;

namespace ZaldaTia
{
	public class ApprovalData
	{
		public string Applic_Date { get;set; }
		public bool Chkbox { get;set; }
		public string Duration { get;set; }
		public string Employeeid { get;set; }
		public string EmpFirstName { get;set; }
		public bool Isvisible { get;set; }
		public int LeaveId { get;set; }
		public string LeaveStatus { get;set; }
		public string LeaveType { get;set; }
		public string Levelname { get;set; }
		public string NumberOfDays { get;set; }
		public string Reason { get;set; }
		public int ResponseCode { get;set; }
		/// <summary>
		/// Matching is exact and case-sensitive. Any other value, including null or "pending" in
		/// lower case, falls through to the last image.
		/// </summary>
		public ImageSource statusImage 
		{
			get
			{
				if (LeaveStatus == "Pending")
				{
					return ImageSource.FromFile("Pen_16x16.png");
				}
				else if (LeaveStatus == "Forwarded")
				{
					return ImageSource.FromFile("Forw_16x16.png");
				}
				else if (LeaveStatus == "Approved")
				{
					return ImageSource.FromFile("Appr_16x16.png");
				}

				else
				{
					return ImageSource.FromFile("close_circle_button.png");
				}
			}
		}
		/// <summary>
		/// Uses the same three status strings as statusImage. Every other value, null included, is
		/// shown as red.
		/// </summary>
		public Xamarin.Forms.Color statusColor 
		{
			get
			{
				if (LeaveStatus== "Pending")
				{
					return Color.FromHex("#EC525C"); 
				}
				else if (LeaveStatus == "Forwarded")
				{
					return Color.FromHex("#0085B2");
				}
				else if (LeaveStatus == "Approved")
				{
					return Color.FromHex("#00B285");
				}
				else
				{
					return Color.Red;
				}

			}

		}
	}
	/// <summary>
	/// Carries one message string and the number of requests in each of three statuses.
	/// </summary>
	public class leaveApprovalItem
	{
		public string borrowMessage { get;set; }
		public int pending { get;set; }
		public int forward { get;set; }
		public int Approved { get;set; }
	}
}
