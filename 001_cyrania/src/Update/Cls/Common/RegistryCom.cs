/*
 * Reads from the local-machine registry hive through two static helpers, each opening the given
 * subkey read-only and closing it again when it is found. A missing subkey yields an empty string
 * from the reader and false from the existence check, so callers get no null from either.
 */
using Microsoft.Win32;
using System.Windows;

namespace Update.Cls.Common
{
    public class RegistryCom
    {
        /// <summary>
        /// レジストリからのデータ読み取り
        /// </summary>
        /// <param name="_strPath">読み取るレジストリがあるディレクトリ</param>
        /// <param name="_strKey">取得したいレジストリの名前</param>
        /// <returns></returns>
        public static string ReadRegistryForLocalMachine(string _strPath, string _strKey)
        {
            //ローカルマシンの_strPathにアクセス
            RegistryKey pKey = Registry.LocalMachine.OpenSubKey(_strPath, false);

            //レジストリが無い場合
            if (pKey == null)
            {
                // Same result as a present key whose value name is absent, so callers cannot tell
                // the two cases apart.
                return "";
            }
            //レジストリの値を取得
            string strValue = (string)pKey.GetValue(_strKey, "");

            pKey.Close();
            //取得した値を返す
            return strValue;

        }

        /// <summary>
        /// 引数で指定されたpathのレジストリが有るかどうかを確認する
        /// </summary>
        /// <param name="_strPath">確認したいレジストリpath</param>
        /// <returns></returns>
        public static bool ExistRegistryPathForLocalMachine(string _strPath)
        {
            //ローカルマシンの_strPathにアクセス
            RegistryKey pKey = Registry.LocalMachine.OpenSubKey(_strPath, false);

            //レジストリが無い場合
            if (pKey == null)
            {
                return false;
            }

            //レジストリが存在したら
            pKey.Close();
            return true;
        }
    }

}
