/*
 * Provides MainWindow's nested helper types and static data. A Win32 wrapper asks Windows to send
 * device-change messages for USB device interfaces to a window. Alongside it are enums for update
 * kinds and steps, data holders for combo-box entries, check results and product part lists, a web
 * client that records the final response address, and a table of button labels.
 * RegisterUsbDeviceNotification must run before UnregisterUsbDeviceNotification, because the
 * unregister call passes back the handle stored in a static field; registering twice overwrites
 * that field.
 */
namespace TelneNix
{
  using System;
  using System.Collections.Generic;
  using System.Net;
  using System.Runtime.InteropServices;
  using System.Windows;

  public partial class MainWindow : Window
  {
    internal static class UsbNotification
    {
      /// <summary>
      /// Win32 event codes carried in the wParam of a WmDevicechange message: 0x8000 marks a device
      /// arrival and 0x8004 a completed removal.
      /// </summary>
      public const int DbtDevicearrival = 0x8000;

      public const int DbtDeviceremovecomplete = 0x8004;

      public const int DbtDevicechange = 7;

      public const int WmDevicechange = 0x0219;

      /// <summary>
      /// Handle returned by RegisterDeviceNotification and later passed to
      /// UnregisterDeviceNotification; it stays zero if registration never ran, and Windows also
      /// returns zero when registration fails.
      /// </summary>
      private static IntPtr notificationHandle;

      private const int DbtDevtypDeviceinterface = 5;

      private static readonly Guid GuidDevinterfaceUSBDevice = new Guid(0xA5DCBF10, 0x6530, 0x11D2, 0x90, 0x1F, 0x00, 0xC0, 0x4F, 0xB9, 0x51, 0xED);

      [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
      static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

      [DllImport("user32.dll")]
      static extern bool UnregisterDeviceNotification(IntPtr handle);

      /// <summary>
      /// Mirrors the native device-interface broadcast header field by field; sequential layout
      /// keeps the order the API reads, and Name stands for the start of a variable-length name,
      /// left 0 in a filter.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      private struct DevBroadcastDeviceinterface
      {
        internal int Size;
        internal int DeviceType;
        internal int Reserved;
        internal Guid ClassGuid;
        internal short Name;
      }
      public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
      {
        var devBroadcastDeviceInterface = new DevBroadcastDeviceinterface
        {
          DeviceType = DbtDevtypDeviceinterface,
          Reserved = 0,
          ClassGuid = GuidDevinterfaceUSBDevice,
          Name = 0
        };

        // Size must be the marshalled byte size of the filled struct, because Windows reads it
        // from the buffer to learn the structure's extent.
        devBroadcastDeviceInterface.Size = Marshal.SizeOf(devBroadcastDeviceInterface);
        IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.Size);
        Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

        // Flags value 0 tells Windows the recipient is a window handle, so events arrive as window
        // messages to windowHandle.
        notificationHandle = RegisterDeviceNotification(windowHandle,
            devBroadcastDeviceInterfaceBuffer,
            0);
        // Windows keeps its own copy of the filter, so the buffer is freed here.
        Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);

      }

      public static void UnregisterUsbDeviceNotification()
      {
        UnregisterDeviceNotification(notificationHandle);
      }
    }

    private enum UpdateType
    {
      UpdateTypeFirmware = 0,
      UpdateTypeBootloader = 1,
    }

    public class ComboboxItem
    {
      public string Text { get; set; }

      public object Value { get; set; }
      /// <summary>
      /// Returning Text makes a combo box that lists these objects show Text, while Value carries
      /// the associated data.
      /// </summary>
      public override string ToString()
      {
        return Text;
      }
    }

    public class checkResults
    {
      public bool runUpdateFW;
      public string updateFilePath;
      public string error;
      public bool updateFound;
      public int counter;
      public bool runUpdateNext;
    }

    public class cp2parts
    {
      public List<CP2partNames> part { get; set; }
    }

    public class CP2partNames
    {

      public string producttype { get; set; }
      public int count { get; set; }
      /// <summary>
      /// part_list starts as an empty list, so callers can add to it without creating one first.
      /// </summary>
      public List<partList> part_list { get; set; } = new List<partList>();
    }

    public class partList
    {
      public string partnumber { get; set; }
    }

    private enum UpdateStep
    {
      None,
      BootloaderUpdater,
      Bootloader,
      Firmware
    }

    private class MyWebClient : WebClient
    {
      private Uri _responseUri;

      public Uri ResponseUri => this._responseUri;

      /// <summary>
      /// Records the response's address, which differs from the requested one after a redirect,
      /// then returns the response unchanged; ResponseUri reflects only the most recent response
      /// and is null before any request.
      /// </summary>
      protected override WebResponse GetWebResponse(WebRequest request)
      {
        WebResponse webResponse = base.GetWebResponse(request);
        this._responseUri = webResponse.ResponseUri;
        return webResponse;
      }
    }

    public static string buildNumber = "1.0.0";

    public static string versionPath = "20170105";

    /// <summary>
    /// Labels in a fixed order; any lookup by index depends on this order, so inserting an entry
    /// shifts every label after it.
    /// </summary>
    private static string[] OeSwcStrings = new string[]
    {
      "Button Released",
      "Volume Up",
      "Volume Down",
      "Seek Up",
      "Seek Down",
      "Track Up",
      "Track Down",
      "Source",
      "Source Up",
      "Source Down",
      "Media",
      "Mute",
      "Preset Up",
      "Preset Down",
      "Preset",
      "Phone",
      "Phone Answer",
      "Phone Hangup",
      "Voice",
      "Prog",
      "Power",
      "End",
      "Btn 1",
      "Btn 2",
      "Btn 3",
      "Btn 4",
      "Rotary Up",
      "Rotary Down",
      "Music",
      "Band",
      "Band Up",
      "Band Down",
      "Temp Up",
      "Temp Down",
      "Scan",
      "Scan Up",
      "Scan Down",
      "Mode",
      "Channel",
      "Channel Up",
      "Channel Down",
      "Back",
      "Mem",
      "Enter",
      "Menu Up",
      "Menu Down",
      "OK",
      "Arrow Up",
      "Arrow Down",
      "Arrow Left",
      "Arrow Right",
      "Audio",
      "Check",
      "Fan Up",
      "Fan Down",
      "Display",
      "Send",
      "Recall",
      "R/T",
      "Manual",
      "Menu",
      "Menu Left",
      "Menu Right"
    };
  }
}
