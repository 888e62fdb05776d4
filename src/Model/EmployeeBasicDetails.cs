/*
 * A flat record of one employee's profile: mostly strings, with EmpAutoID as an int, the photo as
 * raw bytes and the clock-in requirement as a bool; its one method turns bytes into an image
 * source.
 */
using System.IO;
using Xamarin.Forms;

namespace ZaldaTia.Model
{
    public class EmployeeBasicDetails
    {
        public string ResponseCode { get; set; }
        public string LicenseExpiryFlag { get; set; }
        public string LevelID { get; set; }
        public string EmployeeCodeID { get; set; }
        public string EmployeeName { get; set; }
        public string UserGroupName { get; set; }
        public int EmpAutoID { get; set; }
        public string GradeLevel { get; set; }
        public string EmpDesignation { get; set; }
        public string DateFormat { get; set; }
        public string DateofJoining { get; set; }
        public string yearSettingID { get; set; }
        public string FY_StartDate { get; set; }
        public string FY_EndDate { get; set; }
        public byte[] photo { get; set; }
        public string HasSpecialRights { get; set; }
        public string MenuDetails { get; set; }
        public bool ismobile_ClockInrequired { get; set; }
        public string FatherName { get; set; }
        public string MotherName { get; set; }
        public string EmailId { get; set; }
        public string Address { get; set; }
        public string bloodGroup { get; set; }

        /// <summary>
        /// Each time the source opens it, the factory wraps the same array in a new MemoryStream,
        /// so nothing is copied; a null array fails only when the stream is first requested.
        /// </summary>
        public ImageSource byteArrayToImage(byte[] byteArrayIn)
        {
            return ImageSource.FromStream(() => new MemoryStream(byteArrayIn));
        }
    }
}
