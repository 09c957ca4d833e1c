using System;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    /// <summary>
    /// Names the temporary copies of one run; every name it gives carries the same run stamp.
    /// </summary>
    public class TempFileHandler
    {
        private readonly string runStamp = DateTime.Now.ToString("yyyyMMddHHmmss");

        public string GetTempFileName(string fileName)
        {
            return fileName + "." + runStamp;
        }
    }
}
