// Stand-in for UnityEngine.SystemInfo: facts about this machine, which has no graphics card in use.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; }
        }

        // This machine's own lasting id: a hash of its name and the user's, the same on each run.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        // In megabytes; no graphics card is used here.
        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }
}
