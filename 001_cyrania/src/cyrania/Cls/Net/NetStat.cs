/*
 * A process-wide singleton that answers two yes/no questions through its inherited HttpCom: is the
 * network reachable, and is the service flagged as under maintenance. Each answer is computed on
 * the first call and then cached for the rest of the process, with no way to refresh it.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace cyrania.Cls.Net
{
    public sealed class NetStat : HttpCom
    {
        private bool m_blnOnline;
        private bool m_blnOnlineCheck;
        private bool m_blnMaint;
        private bool m_blnMaintCheck;
        /// <summary>
        /// Created when the type is first used. GetInstance always returns this same object, so
        /// both checks share one HttpCom response and reader.
        /// </summary>
        private static NetStat _singleInstance = new NetStat();

        public static NetStat GetInstance()
        {
            return (_singleInstance);
        }

        public bool CheckOnline()
        {
            if (m_blnOnlineCheck == true)
            {
                return (m_blnOnline);
            }
            // The flag is set before the check runs, so a check that throws is not run again;
            // later calls return the stored false.
            m_blnOnlineCheck = true;

            // For simple check
            if (NetworkInterface.GetIsNetworkAvailable() == false)
            {
                m_blnOnline = false;
                return (m_blnOnline);
            }

            // For accuracy check
            string strURL = "http://google.co.jp";
            // Only a 200 reply counts as online. Any error code, or a failure inside DoAccess,
            // means offline.
            if( DoAccess(strURL) != HttpStatusCode.OK)
            {
                m_blnOnline = false;
                return (m_blnOnline);
            }
            m_blnOnline = true;
            return (m_blnOnline);
        }

        public bool CheckMaint()
        {
            if (m_blnMaintCheck == true)
            {
                return (m_blnMaint);
            }
            m_blnMaintCheck = true;

            // For accuracy check
            string strURL = "http://downloads.example/cyrania/maint.dat";
            if (DoAccess(strURL) != HttpStatusCode.OK)
            {
                m_blnMaint = false;
                return (m_blnMaint);
            }

            string strData;
            GetData(out strData);
            // Maintenance is on only when the first character of the body is '1'. An empty body,
            // an error reply or an unreachable server all mean no maintenance.
            if (strData.Length > 0 && strData.Substring(0,1) == "1")
            {
                m_blnMaint = true;
                return (m_blnMaint);
            }
            m_blnMaint = false;

            return (m_blnMaint);
        }
    }
}
