/*
 * Supplies the update folder URL and the list-file path used by the inherited update logic,
 * switching to a second folder when getUpdateMode reports JRA_VAN.
 */
namespace cyrania.Cls.Net
{
    public class StartUpdateFile : UpdateFile
    {
        public override string getFtpPath()
        {
            string strPath =  "http://updates.example/app/update/start/";
            if (getUpdateMode() == TYPE_UPDATE_MODE.JRA_VAN)
            {
                strPath =  "http://updates.example/app_jravan/update/start/";
            }
            return strPath;
        }
 
        public override string getUpdateListPath()
        {
            return getFtpPath() + "UpdateListStart.dat";
        }
        public bool GetUpdateListFile()
        {
            return GetUpdateListFromWeb();
        }
    }
}
