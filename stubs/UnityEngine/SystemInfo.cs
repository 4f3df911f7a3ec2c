// Stand-in for Unity's UnityEngine.SystemInfo: a device that is stable per machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string uniqueIdentifier;

        public static string deviceName { get { return Environment.MachineName; } }

        // A hex digest of the machine name, so it is the same on every run on this machine and differs between machines.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueIdentifier == null)
                {
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("stand-in device " + Environment.MachineName));
                    uniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return uniqueIdentifier;
            }
        }

        public static string deviceModel { get { return "Stand-in device"; } }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }
}
