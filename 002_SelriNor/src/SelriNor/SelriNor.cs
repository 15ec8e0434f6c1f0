/*
 * Declares the bootloader command codes and two plain data holders. BootloaderDevice pairs a
 * USBHID connection with version, name and serial strings and a command version number.
 * BootloaderUpdateDevice pairs a BackgroundWorker with an UpdateDevice.
 */
using System.Windows.Forms;
using USB_HID;
using System.ComponentModel;

/// <summary>
/// V1 codes run from 0 to 12 and V2 codes from 240 to 248. V1_RSVD (0) is the value that
/// sendRecieveHID and sendReceive treat as "send nothing".
/// </summary>
enum Commands
{
    V1_RSVD = 0,
    V1_GET_VERSIONS = 1,
    V1_GET_BUFFER_SIZE = 2,
    V1_ERASE_CHIP = 3,
    V1_FLASH_DATA = 4,
    V1_FLASH_DATA_DONE = 5,
    V1_RUN_APP = 6,
    V1_GET_VERIFY_DATA = 7,
    V1_FLASH_DATA_RET = 8,
    V1_DECRYPT_FILE_INFO = 9,
    V1_UNKNOWN_MSG = 10,
    V1_GET_SERIAL_NUMBER = 11,
    V1_GET_SERIAL_NUMBER_REPLY = 12,
    V2_GET_VERSIONS = 240,
    V2_ERASE_CHIP = 241,
    V2_FLASH_DATA = 242,
    V2_RUN_APP = 243,
    V2_FLASH_DATA_RET = 244,
    V2_DECRYPT_FILE_INFO = 245,
    V2_UNKNOWN_MSG = 246,
    V2_GET_SERIAL_NUMBER = 247,
    V2_GET_SERIAL_NUMBER_REPLY = 248,

}; //Commands

namespace SelriNor
{
    public struct BootloaderDevice
    {
        public USBHID usbDevice;
        public string descSerialNumber;
        public string hwRev;
        public string btldrVer;
        public string firmVer;
        public string productName;
        public string devSerial;
        public int commandVersion;

    }//BootloaderDevice

    public struct BootloaderUpdateDevice
    {
        public BackgroundWorker worker;
        public UpdateDevice updateDevice;

    }//BootloaderUpdateDevice
}
