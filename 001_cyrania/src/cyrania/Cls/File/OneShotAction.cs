/*
 * Runs one-time maintenance steps and records which have run in a small flag file under the
 * documents data folder. The flags are a string with one character per DATAIDX value, where '1'
 * means done. DoAction loads the file, runs each step whose flag is not '1', marks it and saves
 * the string back. This way each step runs once even across restarts.
 */
using cyrania.Cls.Common;
using Update.Cls.Base;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;


namespace cyrania.Cls.File
{
    public class OneShotAction
    {
        public enum DATAIDX : int
        {

            /// <summary>
            /// Win5週末出馬管理表を削除
            /// </summary>
            DELETE_WIN5SYUSI_FILE = 0,
                /// <summary>
                /// MAX is the number of steps and the loop bound in DoAction. New steps go above it
                /// with the next index, and the stored string must be at least MAX characters long.
                /// </summary>
                MAX,
        }

        // 初期データ
        private const string CstrDefaultData = "00000000000";

        // データ
        private string m_strData = CstrDefaultData;

        // 格納ファイルパス
        private string m_strFilePath = CommonConst.m_strMyDocumentPath + CommonConst.DIR_DAT + CommonConst.DAT_ONESHOT_ACTION;

        public bool ReadFile(string strPath= "" )
        {
            try
            {
                // A non-empty argument replaces the stored path, which later ReadFile and SaveFile
                // calls also use.
                if (strPath != "")
                {
                    m_strFilePath = strPath;
                }
                // If the file does not exist, the current data is kept. Initially that is all '0',
                // so every step counts as pending.
                if (System.IO.File.Exists(m_strFilePath))
                {
                    System.IO.StreamReader sr =
                    new System.IO.StreamReader(
                    m_strFilePath,
                    System.Text.Encoding.GetEncoding("shift-jis"));

                    // Only the first line is used. An empty file makes ReadLine return null, and
                    // GetData then reports false through its catch.
                    string line;

                    // 1行ずつ読み込みする
                    line = sr.ReadLine();

                    // 読み込んだ内容をデータに格納する
                    this.m_strData = line;

                    // 閉じる
                    sr.Close();
                }

                return (true);
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
                return (false);
            }

        }
        public bool SaveFile(string strPath = "")
        {
            try
            {
                if (strPath != "")
                {
                    m_strFilePath = strPath;
                }
                // The folder created is always the default data folder, even when strPath points
                // elsewhere.
                Directory.CreateDirectory(CommonConst.m_strMyDocumentPath + CommonConst.DIR_DAT);

                // StreamWriter writes UTF-8 while ReadFile decodes Shift-JIS. The two agree here
                // because the data holds only the ASCII digits 0 and 1.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(m_strFilePath);  //テキストファイル
                sw.WriteLine(m_strData);// 書き込み
                sw.Close();

                return (true);
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
                return (false);
            }

        }

        public bool GetData(DATAIDX eDataIndex)
        {
            try
            {
                // An index past the end of the string throws and is reported as false, meaning not
                // done.
                if (m_strData.Substring((int)eDataIndex, 1) == "1")
                {
                    return (true);
                }

                return (false);
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
                return (false);
            }

        }

        public void SetData(DATAIDX eDataIndex, bool blnValue)
        {
            try
            {
                // Remove followed by Insert swaps exactly one character: data "000", index 0 and
                // true give "100". An index out of range throws, is caught, and leaves the data
                // unchanged.
                if (blnValue == true)
                {
                    // 指定idx文字「0」から「1」に変更
                    m_strData = m_strData.Remove((int)eDataIndex, 1).Insert((int)eDataIndex, "1");
                }
                else
                {
                    // 指定idx文字「1」から「0」に変更
                    m_strData = m_strData.Remove((int)eDataIndex, 1).Insert((int)eDataIndex, "0");
                }
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
                return;
            }


        }

        /// <summary>
        /// ワンショットアクション実行処理
        /// </summary>
        public void DoAction()
        {
            try
            {
                // 初期データの読み込み
                ReadFile();

                // 処理実行
                // idx成功場合他処理しない
                DATAIDX eDataIndex = DATAIDX.MAX;
                // With MAX equal to 1, only index 0 is visited.
                for (int i = 0; i < (int)DATAIDX.MAX; i++)
                {
                    eDataIndex = (DATAIDX)i;

                    if( GetData( eDataIndex) == false)
                    {
                        // idx実行
                        switch (eDataIndex)
                        {
                            case DATAIDX.DELETE_WIN5SYUSI_FILE:
                                // Win5週末出馬管理表を削除対応
                                DoDeleteWin5SyusiFile();
                                break;
                        }
                        // The flag is set after the switch whatever the step did.
                        // DoDeleteWin5SyusiFile catches its own errors, so a failed delete is
                        // still marked done and is not tried again.
                        SetData(eDataIndex, true);
                    }
                }
                // データの保存
                SaveFile();
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
            }
        
        }

        // Win5週末出馬管理表を削除対応
        private void DoDeleteWin5SyusiFile()
        {
            try
            {
                // Win5週末出馬管理表を削除
                string StrDelFile = CommonConst.m_strMyDocumentPath + CommonConst.DIR_DB + CommonConst.DB_DBSYUSIWIN5;
                // A missing file is not an error, so the step also completes on installs that
                // never had the file.
                if (System.IO.File.Exists(StrDelFile) == true)
                {
                    System.IO.File.Delete(StrDelFile);
                }
            }
            catch (Exception ex)
            {
                new KnException(ex, false);
            }
        }
    }
}
