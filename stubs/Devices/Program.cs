// Stand-ins for the lab devices the plug-ins talk to. `devices MODE [ARGS...]` starts the device
// class named MODE + "Device" through its static Run(string[]) and serves until the process ends.
using System;
using System.Linq;
using System.Threading;

namespace TelbeRen.ValiFrame.Devices
{
    static class Program
    {
        static int Main(string[] args)
        {
            Type device = args.Length == 0 ? null : typeof(Program).Assembly.GetTypes()
                .FirstOrDefault(t => string.Equals(t.Name, args[0] + "Device", StringComparison.OrdinalIgnoreCase));
            if (device == null)
            {
                Console.Error.WriteLine("usage: devices MODE [ARGS...]; modes: " + string.Join(", ", typeof(Program).Assembly.GetTypes()
                    .Where(t => t.Name.EndsWith("Device") && t.GetMethod("Run") != null).Select(t => t.Name.Substring(0, t.Name.Length - 6).ToLower())));
                return 2;
            }
            device.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
