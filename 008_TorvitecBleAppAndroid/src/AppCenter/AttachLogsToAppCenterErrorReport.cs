/*
 * Produces the text of the application log (all.log under the log path) for attaching to an error
 * report, capped at the last 700000 bytes. A missing file or any exception yields an empty string.
 * LogFile exposes the path used by the most recent call.
 */
using System;
using System.IO;
using System.Text;
using Torvitec.App.Core.Services;
using Torvitec.Core;

namespace Torvitec.BleApp.Android.AppCenter
{
    public class AttachLogsToAppCenterErrorReport
    {
        #region Attributes

        private const long MaxAttachmentSize = 700000;
        private readonly IPathProvider _pathProvider;

        #endregion

        #region Constructors

        public AttachLogsToAppCenterErrorReport(IPathProvider pathProvider)
        {
            Guard.NotNull(pathProvider, nameof(pathProvider));
            _pathProvider = pathProvider;
        }

        #endregion

        private string _logFilePath;

        public string ApplicationLogForAppCenterErrorReport()
        {
            try
            {
                _logFilePath = $"{_pathProvider.LogPath}/all.log";

                if (!File.Exists(_logFilePath))
                {
                    return string.Empty;
                }

                var fi = new FileInfo(_logFilePath);
                var len = fi.Length;

                // Files shorter than the cap are returned whole. A file of exactly 700000 bytes
                // takes the tail branch, which reads all of it anyway.
                if (len < MaxAttachmentSize)
                {
                    return File.ReadAllText(_logFilePath);
                }

                var buffer = new byte[MaxAttachmentSize];
                using (var fs = new FileStream(_logFilePath, FileMode.Open, FileAccess.Read))
                {
                    // Keeps the newest part of the log. For a 1,000,000-byte file, reading starts
                    // at byte 300,000 and takes the final 700,000 bytes.
                    var invalidLength = len - MaxAttachmentSize;
                    fs.Seek(invalidLength, SeekOrigin.Begin);
                    fs.Read(buffer, 0, (int)MaxAttachmentSize);
                }

                return Encoding.UTF8.GetString(buffer);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Null until ApplicationLogForAppCenterErrorReport has run once.
        /// </summary>
        public string LogFile => _logFilePath;
    }
}
