/*
 * Provides two stateless FTP helpers that each open their own client, connect with three retries
 * and a short connect timeout, and dispose it before returning. ConnectServer probes a server and
 * reports the outcome and the directory contents in a result object instead of throwing.
 * UploadBitmap encodes an in-memory bitmap and sends it to the configured remote folder, logging
 * failures rather than raising them.
 */
using FluentFTP;
using SysaLix.EVSCore.Common;
using SysaLix.Log;
using System;
using System.Drawing;
using System.Dynamic;
using System.IO;
using System.Net;

namespace SysaLix.EVSLib
{
    public static class FTPUtility
    {

        public static OperationResult<object> ConnectServer(string host, int port, string userName, string pwd, string dir = "/")
        {
            // Data is an ExpandoObject, so callers read WorkingRootDirectory, DirExist and
            // DirFiles as dynamic members; after an exception it may hold only some of them or
            // none.
            var rlt = new OperationResult<dynamic> { Success = true, Data = new ExpandoObject() };

            try
            {
                using (var ftpClient = new FtpClient(host))
                {
                    ftpClient.Port = port;
                    ftpClient.Credentials = new NetworkCredential(userName, pwd);
                    ftpClient.RetryAttempts = 3;
                    ftpClient.ConnectTimeout = 3000;

                    ftpClient.Connect();
                    string workingRootDirectory = ftpClient.GetWorkingDirectory();
                    bool dirExist = ftpClient.DirectoryExists(dir);

                    // The listing is fetched before the existence check is used, so it appears in
                    // Data whichever branch is taken.
                    string[] nameList = ftpClient.GetNameListing(dir);

                    if (dirExist)
                    {
                        rlt.Success = true;
                        rlt.Message = "FTP服务器连接正常。目录:" + dir + "下的文件:" + Environment.NewLine + String.Join("; " + Environment.NewLine, nameList);
                    }
                    else
                    {
                        rlt.Success = false;
                        rlt.Message = "工作目录" + dir + "不存在!";
                    }

                    rlt.Data.WorkingRootDirectory = workingRootDirectory;
                    rlt.Data.DirExist = dirExist;
                    rlt.Data.DirFiles = nameList;

                }
            }
            catch (Exception ex)
            {
                // Any error from connecting, listing or building the message ends here, so callers
                // only need to check Success and Message.
                rlt.Success = false;
                rlt.Message = "连接FTP服务器出错：" + ex.Message;
            }

            return rlt;
        }


        // Upload bitmap to FTP
        public static void UploadBitmap(Bitmap bmp, string localFile, System.Drawing.Imaging.ImageFormat saveFormat, FTPInfo ftpInfo)
        {
            try
            {
                int t1 = Environment.TickCount;

                using (var ftpClient = new FtpClient(ftpInfo.Host))
                {
                    ftpClient.Port = ftpInfo.Port;
                    ftpClient.Credentials = new NetworkCredential(ftpInfo.Username, ftpInfo.Password);
                    ftpClient.RetryAttempts = 3;
                    ftpClient.ConnectTimeout = 5000;
                    ftpClient.Connect();

                    var fileName = Path.GetFileName(localFile);
                    // Only the file name of localFile is kept, and backslashes from Path.Combine
                    // become FTP separators: Dir "/img" with "C:\a\b.png" gives "/img/b.png".
                    string destFile = Path.Combine(ftpInfo.Dir, fileName).Replace("\\", "/");

                    using (var stream = new MemoryStream())
                    {
                        bmp.Save(stream, saveFormat);
                        // The encoded image is sent from memory, overwriting any remote file of
                        // the same name; the final true is FluentFTP's option to create missing
                        // remote directories.
                        var success = ftpClient.Upload(stream, destFile, FtpRemoteExists.Overwrite, true) == FtpStatus.Success;

                        if (!success)
                        {
                            LoggerHelper.Error("FTP Upload Bitmap Fail,FileName:" + localFile + ",RemoteFile:" + destFile);
                        }
                    }



                }

                // This timing line is written even when Upload did not report success.
                LoggerHelper.Debug($"FTP Upload Bitmap Finished,FileName:{localFile},{Environment.TickCount - t1}ms");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("FTP Upload Bitmap Error:" + ex.Message, ex);
            }
        }

        #region "Private and Locker"

        private static readonly object _ftpLocker = new object();

        #endregion
    }


}
