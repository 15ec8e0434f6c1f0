/*
 * Tests the TelneNix bootloader's single-device update through the shared USB_DEVICES list and the
 * UI-thread helper of SelriNorTests. The update runs first with only a pid 0007 device and then
 * with a bootloader added. A second test checks the buffer limit of the line reader.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class TelneNixTests
    {
        [Fact]
        public void BootloaderFlashesTheFirmwareAndCallsBack()
        {
            // With no pid 0006 device attached, the update still calls back but leaves last error
            // 1, and no bootloader appears at enumeration index 1.
            SelriNorTests.Plug("0007:TSWI");
            TelneNix.Bootloader bootloader = null;
            SelriNorTests.OnUiThread(done =>
            {
                bootloader = new TelneNix.Bootloader();
                bootloader.setFlashCompleteCallback(() => done());
                bootloader.updateDevice(SelriNorTests.Firmware, true);
            });
            Assert.Equal(1, bootloader.getLastError());
            Assert.False(new USB_HID1.USBHID("vid_1234", "pid_0006", 1).getConnectionState());

            SelriNorTests.Plug("0007:TSWI", "0006:TBL");
            List<int> progress = new List<int>();
            SelriNorTests.OnUiThread(done =>
            {
                Assert.True(bootloader.deviceChange());
                bootloader.setFlashProgressCallback((sender, e) => progress.Add(e.ProgressPercentage));
                bootloader.setFlashCompleteCallback(() => done());
                bootloader.updateDevice(SelriNorTests.Firmware, true);
            });
            Assert.True(bootloader.isDeviceConnected());
            Assert.Equal(100, progress.Max());
            Assert.Equal(0, bootloader.getLastError());
        }

        [Fact]
        public void GetNextLineRefusesALineLongerThanItsBuffer()
        {
            Stream stream = new MemoryStream(Encoding.ASCII.GetBytes("ABCDEFGH !"));
            // The text is longer than the eight-byte buffer, so the call gives -1.
            Assert.Equal(-1, TelneNix.UpdateDevice.getNextLine(stream, new byte[8]));
        }
    }
}
