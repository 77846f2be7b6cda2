/*
 * Round-trips a ChamonixParameters object through its parameter file, and checks the defaults that
 * ReadParametersFile returns when no file exists. The first test writes settings to a temporary
 * file with CreateParametersFile and reads them back. The second reads a random path that does not
 * exist.
 */
using ChamonixWPF.Class;
using Xunit;

namespace Chamonix.Tests
{
    public class ChamonixParametersTests
    {
        [Fact]
        public void ParametersFile_WrittenAndReadBack()
        {
            // GetTempFileName creates an empty file on disk, so the finally block deletes it even
            // when an assertion fails.
            string fileName = Path.GetTempFileName();
            try
            {
                ChamonixParameters parameters = new() { PortName = "/dev/ttyUSB0", TCPIPSelected = true };
                parameters.AxisStatusesFlag = new() { true, false, true };
                parameters.AxisName = new() { "X", "Y", "Z" };
                ChamonixParameters.CreateParametersFile(parameters, fileName);

                ChamonixParameters read = ChamonixParameters.ReadParametersFile(fileName);
                Assert.Equal("/dev/ttyUSB0", read.PortName);
                Assert.True(read.TCPIPSelected);
                Assert.Equal(new List<bool> { true, false, true }, read.AxisStatusesFlag);
                Assert.Equal(new List<string> { "X", "Y", "Z" }, read.AxisName);
                // AxisNo was never set on the written object, yet the read-back holds 1 through 6.
                Assert.Equal(new List<int> { 1, 2, 3, 4, 5, 6 }, read.AxisNo);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void ParametersFile_MissingGivesDefaults()
        {
            // A fresh Guid name gives a path with no file behind it. The result still carries
            // COM1, RS232C selected and six axis numbers.
            ChamonixParameters read = ChamonixParameters.ReadParametersFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cpf"));
            Assert.Equal("COM1", read.PortName);
            Assert.True(read.RS232CSelected);
            Assert.Equal(6, read.AxisNo.Count);
        }
    }
}
