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
        public static async Task GetAllNewsAsync(string uri,string queryString, Action<IEnumerable<LeaveItems>> action)
        {
            try
            {               
                var httpClient = new HttpClient { BaseAddress = new Uri("http://" + uri + "/TCWcfServices.svc/") };
                var response = await httpClient.GetAsync(queryString);
                if ((response.StatusCode == System.Net.HttpStatusCode.OK))
                {
                    var mRootObject = JsonConvert.DeserializeObject<IEnumerable<LeaveItems>>(await response.Content.ReadAsStringAsync());
                    action.Invoke(mRootObject);
                }                
            }
            catch (Exception ex)
            {
                throw ex;               
            }            
        }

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
            int iIndex = Format.IndexOf("MMM");
            if (iIndex == -1)
            {
                int iIndex1 = Format.IndexOf("MM");
                if (iIndex1 >= 0)
                {
                    iMonthStart = iIndex1;
                    iMonthLen = 2;
                }
            }
            else
            {
                iMonthStart = iIndex;
                iMonthLen = 3;
            }
            if (iMonthStart != -2)
            {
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
            int iIndex2 = Format.IndexOf("yyyy");
            if (iIndex2 == -1)
            {
                int iIndex1 = Format.IndexOf("yy");
                if (iIndex1 >= 0)
                {
                    iYearStart = iIndex1;
                    iYearLen = 2;
                }
            }
            else
            {
                iYearStart = iIndex2;
                iYearLen = 4;
            }
            if (iYearStart != -2)
            {
                strYear = strDateTime.Substring(iYearStart, iYearLen);
            }
            string strConveDate = "";

            if (iIndex >= 0)
            {
                strConveDate = strDay + "/" + strMonth + "/" + strYear;
            }
            else
            {
                strConveDate = strMonth + "/" + strDay + "/" + strYear;
            }
            try
            {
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

            int iIndex3 = Format.IndexOf("hh");
            if (iIndex3 == -1)
            {
                int iIndex4 = Format.IndexOf("HH");
                if (iIndex4 >= 0)
                {
                    iHourStart = iIndex4;
                    iHourLen = 2;
                }
            }
            else
            {
                iHourStart = iIndex3;
                iHourLen = 2;
            }
            if (iHourStart != -2)
            {
                strHour = strDateTime.Substring(iHourStart, iHourLen);
            }

            int iMinuteStart = -2; // -2 NA condition, -1 Text, 0  for mm, 
            int iMinuteLen = 0;
            string strMinute = "00";

            int iIndex5 = Format.IndexOf("mm");            
            if (iIndex5 >= 0)
            {
                iMinuteStart = iIndex5;
                iMinuteLen = 2;
            }
            if (iMinuteStart != -2)
            {
                strMinute = strDateTime.Substring(iMinuteStart, iMinuteLen);
            }

            int iSecondsStart = -2; // -2 NA condition, -1 Text, 0  for ss, 
            int iSecondsLen = 0;
            string strSeconds = "00";   
            int iIndex6 = Format.IndexOf("ss");
            if(iIndex6>= 0)
            {
                iSecondsStart = iIndex6;
                iSecondsLen = 2;
            }
            if (iSecondsStart != -2)
            {
                strSeconds = strDateTime.Substring(iSecondsStart, iSecondsLen);
            }

            int iMeridianStart = -2; // -2 NA condition, -1 Text, 0  for tt, 
            int iMeridianLen = 0;
            string strMeridian = "";  
            int iIndex7 = Format.IndexOf("tt");   
            if (iIndex7 >= 0)
            {
                iMeridianStart = iIndex7;
                iMeridianLen = 2;
            }
            if (iMeridianStart != -2)
            {
                strMeridian = strDateTime.Substring(iMeridianStart, iMeridianLen);
            }

            string strConveTime = "";

            if (iIndex7 >= 0)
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

            return "";
        }
        public string sysDateTTime()
        {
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
