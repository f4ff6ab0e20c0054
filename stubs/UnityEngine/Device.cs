// Stand-in for the Unity engine: what the device reports (SystemInfo, Network.player), layer names
// (LayerMask) and Android's Java bridge (AndroidJavaClass), which here only records its calls.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine
{
    /// <summary>This machine's values where .NET knows them; there is no graphics device here.</summary>
    public static class SystemInfo
    {
        static int _memorySize;
        /// <summary>MB; set (host --memory, tests) to stand for a smaller device, 0 for this machine's.</summary>
        public static int systemMemorySize
        {
            get { return _memorySize > 0 ? _memorySize : (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
            set { _memorySize = value; }
        }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public struct NetworkPlayer
    {
        /// <summary>This machine's first IPv4 address that is not the loopback, else 127.0.0.1.</summary>
        public string ipAddress
        {
            get
            {
                try
                {
                    foreach (IPAddress a in Dns.GetHostAddresses(Dns.GetHostName()))
                        if (a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)) return a.ToString();
                }
                catch (SocketException) { }
                return "127.0.0.1";
            }
        }
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }

    /// <summary>Unity's built-in layers keep their numbers; the project's own layer names are given
    /// the free numbers from 8 up in the order they are first asked for.</summary>
    public struct LayerMask
    {
        static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            if (!_layers.TryGetValue(layerName, out int layer))
            {
                layer = 8 + _layers.Count - 5;
                if (layer > 31) return -1;
                _layers[layerName] = layer;
            }
            return layer;
        }
    }

    /// <summary>No Java here: each call is recorded as "Class.method(arg, ...)" in Calls (for
    /// tests) and answers the default value.</summary>
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();
        readonly string _className;

        public AndroidJavaObject(string className) { _className = className; }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return default(T); }

        void Record(string methodName, object[] args)
        {
            lock (Calls) Calls.Add(_className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
