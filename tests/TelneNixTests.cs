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
            SelriNorTests.Plug("0007:TSWI", "0006:TBL");
            TelneNix.Bootloader bootloader = null;
            List<int> progress = new List<int>();
            SelriNorTests.OnUiThread(done =>
            {
                bootloader = new TelneNix.Bootloader();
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
            Assert.Equal(-1, TelneNix.UpdateDevice.getNextLine(stream, new byte[8]));
        }
    }
}
