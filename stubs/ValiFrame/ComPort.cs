// Stand-in for the framework's COM-port search: finds the machine's serial port whose USB device
// has the vendor and product id, or whose USB product name contains the display name (read from
// the kernel's device tree); "" when no port matches.
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;

namespace TelbeRen.ValiFrame.Base
{
    public static class ComPort
    {
        public static string Find(int vendorId, int productId)
        {
            return Search(usb => Read(usb, "idVendor") == vendorId.ToString("x4") && Read(usb, "idProduct") == productId.ToString("x4"));
        }

        public static string Find(string displayName)
        {
            return Search(usb => Read(usb, "product").ToLower().Contains(displayName));
        }

        private static string Search(Func<string, bool> matches)
        {
            foreach (string port in SerialPort.GetPortNames())
            {
                string usb = UsbDevice(port);
                if (usb != null && matches(usb))
                    return port;
            }
            return "";
        }

        /// <summary>The device-tree folder of the USB device behind the port, or null.</summary>
        private static string UsbDevice(string port)
        {
            byte[] path = new byte[4096];
            if (realpath("/sys/class/tty/" + Path.GetFileName(port) + "/device", path) == IntPtr.Zero)
                return null;
            for (string dir = Encoding.UTF8.GetString(path, 0, Array.IndexOf(path, (byte)0)); dir != null; dir = Path.GetDirectoryName(dir))
                if (File.Exists(Path.Combine(dir, "idVendor")))
                    return dir;
            return null;
        }

        private static string Read(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
        }

        [DllImport("libc")]
        private static extern IntPtr realpath(string path, byte[] resolved);
    }
}
