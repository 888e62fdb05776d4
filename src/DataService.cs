/*
 * Talks to a remote service over plain HTTP and reformats date and time text. Both fetch methods
 * build the service URL from a host string and a relative query, and act only on a 200 response.
 * GetLeaveItemsAsync deserializes the JSON body into leave items and passes them to a callback.
 * getDataFromService returns the raw body as a string. DateTimeConvertion cuts date and time
 * fields out of a string by their positions in a format pattern, rebuilds them in a fixed order
 * and checks them with DateTime.Parse. sysDateFormat maps the device's short date pattern to one
 * of two supported patterns.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZaldaTia.Model;
using System.Globalization;
using Xamarin.Forms;

namespace ZaldaTia
{
    public class DataService
    {
        /// <summary>
        /// The result is delivered only through the callback, never as a return value. The caller
        /// learns nothing when the status is not 200, because the callback is then skipped.
        /// </summary>
        public static async Task GetLeaveItemsAsync(string uri,string queryString, Action<IEnumerable<LeaveItems>> action)
        {
            try
            {               
                var httpClient = new HttpClient { BaseAddress = new Uri("http://" + uri + "/TCWcfServices.svc/") };
                var response = await httpClient.GetAsync(queryString);
                if ((response.StatusCode == System.Net.HttpStatusCode.OK))
                {
                    // The body must be a JSON array whose elements match LeaveItems. Malformed
                    // JSON throws, and the exception is rethrown below.
                    var leaveItems = JsonConvert.DeserializeObject<IEnumerable<LeaveItems>>(await response.Content.ReadAsStringAsync());
                    action.Invoke(leaveItems);
                }                
            }
            catch (Exception ex)
            {
                throw ex;               
            }            
        }

        /// <summary>
        /// Returns an empty string for any status other than 200. Callers cannot tell that case
        /// apart from a 200 response with an empty body. Network and URL errors are rethrown.
        /// </summary>
        public static async Task<string> getDataFromService(string uri,string queryString)
        {              
            string jsonString = "";            
            try 
	        {
                HttpClient httpClient = new HttpClient { BaseAddress = new Uri("http://" + uri + "/TCWcfServices.svc/") };
                HttpResponseMessage response = await httpClient.GetAsync(queryString);
                if ((response.StatusCode == System.Net.HttpStatusCode.OK))
                {
                    jsonString = response.Content.ReadAsStringAsync().Result;
                }                
	        }
	        catch (Exception ex)
	        {
                throw ex;               
	        }
            return jsonString;
        }  

        /// <summary>
        /// Format and strDateTime must line up character for character, because each field is cut
        /// from strDateTime at the index where its token appears in Format. FormatType chooses the
        /// output: "D" for the date, "T" for the time, "B" for both. Either Parse check below
        /// throws when the pieces do not form a valid value.
        /// </summary>
        public string DateTimeConvertion(string Format, string strDateTime, string FormatType)
        {
            if (strDateTime == "")
            {
                return "";               
            }
            //*** DATE FORMAT CALCULATIONS ***
            int iMonthStart = -2; // -2 NA condition, -1 Text, 0  For MM, 
            int iMonthLen = 0;
            string strMonth = "";
            
            //-----FETCH MONTH----
            int iMonthTextIndex = Format.IndexOf("MMM");
            if (iMonthTextIndex == -1)
            {
                int iMonthIndex = Format.IndexOf("MM");
                if (iMonthIndex >= 0)
                {
                    iMonthStart = iMonthIndex;
                    iMonthLen = 2;
                }
            }
            else
            {
                iMonthStart = iMonthTextIndex;
                iMonthLen = 3;
            }
            if (iMonthStart != -2)
            {
                // strDateTime must be long enough for every token found in Format. Otherwise
                // Substring throws. For Format "dd/MM/yyyy", the day comes from chars 0-1, the
                // month from 3-4 and the year from 6-9.
                strMonth = strDateTime.Substring(iMonthStart, iMonthLen);
            }

            int iDayStart = -2; // -2 NA condition, -1 , 0  For dd, 
            int iDayLen = 0;
            string strDay = "";
            int iDayIndex = Format.IndexOf("dd");
            if (iDayIndex >= 0)
            {
                iDayStart = iDayIndex;
                iDayLen = 2;
            }
            if (iDayStart != -2)
            {
                strDay = strDateTime.Substring(iDayStart, iDayLen);
            }

            int iYearStart = -2; // -2 NA condition, -1 Text, 0  For yy or yyyy, 
            int iYearLen = 0;
            string strYear = "";
            // "yyyy" is tried before "yy", because "yy" would also match the first two characters
            // of a four-digit year token.
            int iYearIndex = Format.IndexOf("yyyy");
            if (iYearIndex == -1)
            {
                int iShortYearIndex = Format.IndexOf("yy");
                if (iShortYearIndex >= 0)
                {
                    iYearStart = iShortYearIndex;
                    iYearLen = 2;
                }
            }
            else
            {
                iYearStart = iYearIndex;
                iYearLen = 4;
            }
            if (iYearStart != -2)
            {
                strYear = strDateTime.Substring(iYearStart, iYearLen);
            }
            string strConveDate = "";

            // A text month is placed after the day, as day/month/year. A numeric month comes
            // first, as month/day/year. For Format "dd/MM/yyyy" the output is therefore reordered
            // to month/day/year.
            if (iMonthTextIndex >= 0)
            {
                strConveDate = strDay + "/" + strMonth + "/" + strYear;
            }
            else
            {
                strConveDate = strMonth + "/" + strDay + "/" + strYear;
            }
            try
            {
                // The parse result is discarded. The call only validates the rebuilt date with the
                // invariant culture, so an invalid day or month throws even when FormatType is
                // "T".
                DateTime.Parse(strConveDate, CultureInfo.InvariantCulture);

            }
            catch (Exception ex)
            {
                throw ex;              
            }
            //*** DATE FORMAT CALCULATIONS --- END ***


            //*** TIME FORMAT CALCULATIONS ***
            int iHourStart = -2; // -2 NA condition, -1 Text, 0  For hh or HH, 
            int iHourLen = 0;
            string strHour = "00";

            // The 12-hour "hh" is preferred over the 24-hour "HH". IndexOf here is case-sensitive,
            // so "mm" below does not match the month token "MM".
            int iHour12Index = Format.IndexOf("hh");
            if (iHour12Index == -1)
            {
                int iHour24Index = Format.IndexOf("HH");
                if (iHour24Index >= 0)
                {
                    iHourStart = iHour24Index;
                    iHourLen = 2;
                }
            }
            else
            {
                iHourStart = iHour12Index;
                iHourLen = 2;
            }
            if (iHourStart != -2)
            {
                strHour = strDateTime.Substring(iHourStart, iHourLen);
            }

            int iMinuteStart = -2; // -2 NA condition, -1 Text, 0  for mm, 
            int iMinuteLen = 0;
            // Hour, minute and second default to "00" when their token is absent. For Format
            // "dd/MM/yyyy HH:mm", the hour is taken from chars 11-12, the minute from 14-15, and
            // the seconds become "00".
            string strMinute = "00";

            int iMinuteIndex = Format.IndexOf("mm");            
            if (iMinuteIndex >= 0)
            {
                iMinuteStart = iMinuteIndex;
                iMinuteLen = 2;
            }
            if (iMinuteStart != -2)
            {
                strMinute = strDateTime.Substring(iMinuteStart, iMinuteLen);
            }

            int iSecondsStart = -2; // -2 NA condition, -1 Text, 0  for ss, 
            int iSecondsLen = 0;
            string strSeconds = "00";   
            int iSecondsIndex = Format.IndexOf("ss");
            if(iSecondsIndex>= 0)
            {
                iSecondsStart = iSecondsIndex;
                iSecondsLen = 2;
            }
            if (iSecondsStart != -2)
            {
                strSeconds = strDateTime.Substring(iSecondsStart, iSecondsLen);
            }

            int iMeridianStart = -2; // -2 NA condition, -1 Text, 0  for tt, 
            int iMeridianLen = 0;
            string strMeridian = "";  
            int iMeridianIndex = Format.IndexOf("tt");   
            if (iMeridianIndex >= 0)
            {
                iMeridianStart = iMeridianIndex;
                iMeridianLen = 2;
            }
            if (iMeridianStart != -2)
            {
                strMeridian = strDateTime.Substring(iMeridianStart, iMeridianLen);
            }

            string strConveTime = "";

            // The AM/PM text taken at the "tt" position is appended after a space, so the
            // invariant parse reads the hour as a 12-hour value.
            if (iMeridianIndex >= 0)
            {
                strConveTime = strHour + ":" + strMinute + ":" + strSeconds + " " + strMeridian;
            }
            else
            {
                strConveTime = strHour + ":" + strMinute + ":" + strSeconds;
            }
            try
            {
                DateTime.Parse(strConveTime, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw ex;             
            }

            //*** TIME FORMAT CALCULATIONS --- END ***

            if (FormatType == "D")
            {
                return strConveDate;
            }
            else if (FormatType == "T")
            {
                return strConveTime;

            }
            else if (FormatType == "B")
            {
                return strConveDate + " " + strConveTime;
            }

            // Any FormatType other than D, T or B ends here with an empty string, after both
            // validations have already run.
            return "";
        }
        public string sysDateFormat()
        {
            // Only "dd/MM/yyyy" is kept as it is. Every other culture pattern, including
            // "M/d/yyyy", is mapped to "MM/dd/yyyy", which has the fixed-width two-digit fields
            // that position-based parsing needs.
            switch (CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)
            {
                case "dd/MM/yyyy":
                    return "dd/MM/yyyy";
                case "M/d/yyyy":
                    return "MM/dd/yyyy";
                default:
                    return "MM/dd/yyyy";
            }
        }
    }

}
