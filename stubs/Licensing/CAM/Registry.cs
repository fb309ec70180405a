// Stand-in for the licence runtime's Registry (Sydevan.CAM.Licensing: ALX files checked through WIBU keys).
// It always refuses: never valid, no active key, nothing allowed. It reads no licence and holds no key.
using System;
using System.IO;
using System.Reflection;

namespace Sydevan.CAM.Licensing
{
    public partial class Registry : IDisposable
    {
        private static Registry _currentRegistry;

        /// <summary>
        /// The registry of this process, created on first use unless a program sets its own.
        /// </summary>
        public static Registry currentRegistry { get => _currentRegistry ??= new Registry(true); set => _currentRegistry = value; }

        public bool isValid => false;

        public ALX_content Alx_Content { get; private set; } = new ALX_content();

        /// <param name="discover">whether present keys are looked for; none is found here</param>
        public Registry(bool discover)
        {
        }

        /// <summary>
        /// The build date of the running program: the write time of its entry assembly.
        /// </summary>
        public static DateTime GetBuildDate()
        {
            string location = (Assembly.GetEntryAssembly() ?? typeof(Registry).Assembly).Location;
            return string.IsNullOrEmpty(location) ? DateTime.Now : File.GetLastWriteTime(location);
        }

        /// <summary>
        /// Reloads the licence named by the request; it stays refused.
        /// </summary>
        public bool UpdateWIBU(RegistryRequest request)
        {
            Alx_Content = new ALX_content(request);
            return isValid;
        }

        public bool HasActiveKey(int timeoutMs)
        {
            return false;
        }

        public bool isAllowed(string module, licType type)
        {
            return false;
        }

        public void Dispose()
        {
        }
    }
}
