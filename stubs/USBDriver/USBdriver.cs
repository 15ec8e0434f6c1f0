// Stand-in for the Windows HID driver wrapper (USBDriver.USBdriver: SetupDi enumeration, CreateFile,
// HidD serial string, WriteFile/ReadFile) and for the USB devices behind it, which can't be had here.
// The attached devices are listed in the environment variable USB_DEVICES, read at every enumeration,
// as "vid:pid:serial" entries separated by spaces, e.g. "1234:0006:BL000001 1234:0007:SW000001".
// pid 0006 answers as the bootloader, pid 0007 as the steering-wheel interface; any other pid
// answers every command as unknown.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace USBDriver
{
    public class USBdriver
    {
        public const string DevicesVariable = "USB_DEVICES";

        static readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
        static readonly Dictionary<int, Device> handles = new Dictionary<int, Device>();
        static int nextHandle = 0x100;

        List<string> attached = new List<string>();
        int selected = -1;

        public string DevicePathName = string.Empty;
        public int HidHandle = -1;

        /// <summary>
        /// Reads the attached devices afresh and returns their paths, creating a device the first
        /// time its path is seen; a device keeps what it holds while it is pulled.
        /// </summary>
        static List<string> AttachedPaths()
        {
            List<string> paths = new List<string>();
            string list = Environment.GetEnvironmentVariable(DevicesVariable) ?? string.Empty;
            foreach (string entry in list.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(':');
                string path = string.Format(@"\\?\hid#vid_{0}&pid_{1}#7&{2}&0&0000#{{4d1e55b2-f16f-11cf-88cb-001111000030}}", f[0].ToLower(), f[1].ToLower(), f[2]);
                lock (devices)
                {
                    if (!devices.ContainsKey(path))
                    {
                        devices[path] = f[1] == "0006" ? new BootloaderDevice() : f[1] == "0007" ? new SwiDevice() : new Device();
                        devices[path].Path = path;
                        devices[path].Serial = f[2];
                    }
                }
                paths.Add(path);
            }
            return paths;
        }

        public void CT_HidGuid()
        {
        }

        public int CT_SetupDiGetClassDevs()
        {
            attached = AttachedPaths();
            return 1;
        }

        /// <summary>Selects the interface at index; 0 past the last one.</summary>
        public int CT_SetupDiEnumDeviceInterfaces(int index)
        {
            selected = index;
            return (index >= 0 && index < attached.Count) ? 1 : 0;
        }

        /// <summary>First detail call: only tells the size that the path needs.</summary>
        public int CT_SetupDiGetDeviceInterfaceDetail(ref int requiredSize, int bufferSize)
        {
            requiredSize = 2 * (SelectedPath().Length + 1) + 4;
            return 0;
        }

        /// <summary>Second detail call: the selected interface's path, or empty past the last one.</summary>
        public int CT_SetupDiGetDeviceInterfaceDetailx(ref int requiredSize, int bufferSize)
        {
            DevicePathName = SelectedPath();
            return DevicePathName.Length > 0 ? 1 : 0;
        }

        string SelectedPath()
        {
            return (selected >= 0 && selected < attached.Count) ? attached[selected] : string.Empty;
        }

        public int CT_CreateFile(string path)
        {
            lock (devices)
            {
                Device device;
                HidHandle = -1;
                if (attached.Contains(path) && devices.TryGetValue(path, out device))
                {
                    HidHandle = nextHandle++;
                    handles[HidHandle] = device;
                }
                return HidHandle;
            }
        }

        public int CT_CloseHandle(int handle)
        {
            lock (devices)
            {
                return handles.Remove(handle) ? 1 : 0;
            }
        }

        static Device Open(int handle)
        {
            lock (devices)
            {
                Device device;
                return handles.TryGetValue(handle, out device) ? device : null;
            }
        }

        /// <summary>
        /// Writes the serial string, null-terminated, in the width that Marshal.PtrToStringAuto
        /// reads on this system.
        /// </summary>
        public bool CT__HidD_GetSerialNumberString(int handle, IntPtr buffer, int bufferLength)
        {
            Device device = Open(handle);
            if (device == null)
            {
                return false;
            }
            Encoding encoding = Marshal.SystemDefaultCharSize == 2 ? Encoding.Unicode : Encoding.UTF8;
            byte[] text = encoding.GetBytes(device.Serial + "\0");
            Marshal.Copy(text, 0, buffer, Math.Min(text.Length, bufferLength));
            return true;
        }

        /// <summary>
        /// Sends one report (report id, command, length, data) to the device; 0 when the handle
        /// is closed or the device has been pulled.
        /// </summary>
        public unsafe int CT_WriteFile(int handle, ref byte buffer, int length, ref int written, int overlapped)
        {
            Device device = Open(handle);
            if (device == null || !AttachedPaths().Contains(device.Path))
            {
                written = 0;
                return 0;
            }
            byte[] report = new byte[length];
            fixed (byte* start = &buffer)
            {
                Marshal.Copy((IntPtr)start, report, 0, length);
            }
            device.Receive(report);
            written = length;
            return 1;
        }

        public bool CT_HidD_SetOutputReport(int handle, ref byte buffer, int length)
        {
            int written = 0;
            return CT_WriteFile(handle, ref buffer, length, ref written, 0) != 0;
        }

        public byte[] CT_ReadFile(int length)
        {
            return CT_ReadFile(length, Timeout.Infinite);
        }

        /// <summary>
        /// The device's next reply as report id 0, command, length, data; waits for it up to the
        /// timeout, and null when none comes.
        /// </summary>
        public byte[] CT_ReadFile(int length, int timeoutMs)
        {
            Device device = Open(HidHandle);
            return device == null ? null : device.Read(length + 1, timeoutMs);
        }

        /// <summary>A device that answers every command as unknown.</summary>
        class Device
        {
            public string Path;
            public string Serial;
            readonly Queue<byte[]> replies = new Queue<byte[]>();

            public void Receive(byte[] report)
            {
                lock (this)
                {
                    byte length = report.Length > 2 ? report[2] : (byte)0;
                    byte[] data = new byte[Math.Max(0, Math.Min(length, report.Length - 3))];
                    Array.Copy(report, 3, data, 0, data.Length);
                    Answer(report[1], data);
                }
            }

            protected virtual void Answer(byte command, byte[] data)
            {
                Reply(60);
            }

            protected void Reply(byte command, params byte[] data)
            {
                byte[] reply = new byte[65];
                reply[1] = command;
                reply[2] = (byte)data.Length;
                Array.Copy(data, 0, reply, 3, Math.Min(data.Length, 62));
                lock (replies)
                {
                    replies.Enqueue(reply);
                    Monitor.PulseAll(replies);
                }
            }

            public byte[] Read(int length, int timeoutMs)
            {
                lock (replies)
                {
                    DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                    while (replies.Count == 0)
                    {
                        int left = timeoutMs == Timeout.Infinite ? Timeout.Infinite : (int)Math.Max(0, (end - DateTime.UtcNow).TotalMilliseconds);
                        if (left == 0 || !Monitor.Wait(replies, left))
                        {
                            return null;
                        }
                    }
                    byte[] reply = replies.Dequeue();
                    Array.Resize(ref reply, Math.Max(length, reply.Length));
                    return reply;
                }
            }
        }

        /// <summary>
        /// The bootloader (pid 0006): answers the V1 and V2 command sets with its versions, its
        /// serial number, erase, flash data and run application. Its product name and firmware
        /// version come from the info line ("%name,aa.bb.cc,...") of the firmware it holds.
        /// </summary>
        class BootloaderDevice : Device
        {
            static readonly byte[] hardwareVersion = { 1, 0 };
            static readonly byte[] bootloaderVersion = { 1, 2, 0 };
            readonly List<byte[]> flash = new List<byte[]>();

            protected override void Answer(byte command, byte[] data)
            {
                switch (command)
                {
                    case 0x01:
                    case 0xF0:
                        Reply(command, Versions());
                        break;
                    case 0x0B:
                    case 0xF7:
                        byte[] serial = new byte[16];
                        Encoding.ASCII.GetBytes(Serial, 0, Math.Min(16, Serial.Length), serial, 0);
                        Reply((byte)(command + 1), serial);
                        break;
                    case 0x03:
                    case 0xF1:
                        flash.Clear();
                        Reply(command, 0);
                        break;
                    case 0x04:
                    case 0xF2:
                        flash.Add(data);
                        Reply((byte)(command == 0x04 ? 0x08 : 0xF4), 1, 0);
                        break;
                    case 0x06:
                    case 0xF3:
                        Reply(command, 1);
                        break;
                    default:
                        Reply((byte)(command < 0xF0 ? 0x0A : 0xF6));
                        break;
                }
            }

            /// <summary>hw rev (2), bootloader version (3), product name (8), firmware version (3).</summary>
            byte[] Versions()
            {
                byte[] versions = new byte[16];
                Array.Copy(hardwareVersion, 0, versions, 0, 2);
                Array.Copy(bootloaderVersion, 0, versions, 2, 3);
                string[] info = new string[0];
                if (flash.Count > 0)
                {
                    byte[] line = (byte[])flash[0].Clone();
                    for (int i = 0; i < line.Length; i++)
                    {
                        line[i] = (byte)(line[i] - 16 - i);
                    }
                    string text = Encoding.ASCII.GetString(line, 0, Math.Max(0, line.Length - 2));
                    info = text.StartsWith("%") ? text.Substring(1).Split(',') : info;
                }
                string name = (info.Length > 0 ? info[0] : string.Empty).PadRight(8).Substring(0, 8);
                Encoding.ASCII.GetBytes(name, 0, 8, versions, 5);
                string[] firmware = (info.Length > 1 ? info[1] : "0.0.0").Split('.');
                for (int i = 0; i < 3 && i < firmware.Length; i++)
                {
                    byte.TryParse(firmware[i], out versions[13 + i]);
                }
                return versions;
            }
        }

        /// <summary>
        /// The steering-wheel interface (pid 0007): answers SwiPro's messages with its product name
        /// and versions and its DIP switches (all down), and every get returns what the matching
        /// set (get + 2) last stored. Learn mode and jump to bootloader get no reply.
        /// </summary>
        class SwiDevice : Device
        {
            readonly Dictionary<byte, byte[]> stored = new Dictionary<byte, byte[]>();

            protected override void Answer(byte command, byte[] data)
            {
                byte[] value;
                switch (command)
                {
                    case 0x01:
                        Reply(2, Encoding.ASCII.GetBytes("C4RAD\0\0\0"));
                        break;
                    case 0x03:
                        Reply(4, 1, 2, 3);
                        break;
                    case 0x05:
                        Reply(6, 1, 2, 0, 1);
                        break;
                    case 0x21:
                        Reply(0x22, 0xFF, 0xFF);
                        break;
                    case 0x23:
                    case 0x25:
                        break;
                    case 0x07:
                    case 0x0B:
                    case 0x0F:
                    case 0x13:
                    case 0x17:
                    case 0x27:
                    case 0x2D:
                        Reply((byte)(command + 1), stored.TryGetValue(command, out value) ? value : new byte[62]);
                        break;
                    case 0x09:
                    case 0x0D:
                    case 0x11:
                    case 0x15:
                    case 0x19:
                    case 0x29:
                    case 0x2F:
                        stored[(byte)(command - 2)] = data;
                        Reply((byte)(command + 1), (byte)(command == 0x2F ? 0 : 1));
                        break;
                    default:
                        Reply(60);
                        break;
                }
            }
        }
    }
}
