/*
 * Static helpers that read a file's last write time, size and MD5 checksum. Each one passes any
 * exception to KnException and returns a neutral value instead of throwing, so callers must treat
 * that value as failure.
 */
using Update.Cls.Base;
using cyrania.Cls.Net;
using System;
using System.IO;
using System.Security.Cryptography;

namespace cyrania.Cls.File
{
    /// <summary>
    /// ファイルステータスに関する処理を扱うクラス
    /// static扱いで
    /// </summary>
    public class FileStat
    {
        public static DateTime GetUpdateDate(string strFilePath)
        {
            try
            {
                return System.IO.File.GetLastWriteTime(strFilePath);
            }
            catch(Exception ex)
            {
                new KnException( ex, false);
                // On failure this returns the default DateTime, the smallest value the type holds.
                return (new DateTime());
            }
        }
 
        public static long GetFileSize(string strFilePath)
        {
            try
            {
                System.IO.FileInfo objFileinfo = new System.IO.FileInfo(strFilePath);
                return (objFileinfo.Length);
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
                // A missing file also lands here, because FileInfo.Length throws
                // FileNotFoundException. So 0 means either an empty file or an unreadable one.
                return (0);
            }
        }

        public static string GetCheckSum( string strFilePath)
        {
            try
            {
                // ファイルを開く
                using (var fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read))
                {
                    // MD5変換インスタンスを出力
                    using (var md5 = MD5.Create())
                    {
                        // ファイルのハッシュ情報を作成し、バイト列で出力
                        var check_sum = md5.ComputeHash(fs);

                        // ハッシュ情報をバイト型配列から文字列化
                        var str = BitConverter.ToString(check_sum).ToLower().Replace("-", "");

                        // 返却
                        return (str);
                    }
                }
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
                // A real checksum is 32 lowercase hex digits, so this empty string never matches
                // one. UpdateFile relies on that mismatch to download the file again.
                return ("");
            }

        }



    }
}
