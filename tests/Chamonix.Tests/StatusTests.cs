/*
 * Tests how the status classes parse controller replies. AxisStatus reads STR, RDP and RDE
 * replies, ignores error replies and keeps its values when copied. IOStatus reads RIN and ROT, and
 * EquipmentStatus names the controller from IDN. Every reply is one tab-separated line ending in
 * CRLF, with the command echoed in the second field.
 */
using ChamonixWPF.Class;
using Xunit;

namespace Chamonix.Tests
{
    public class StatusTests
    {
        [Fact]
        public void AxisStatus_ReadsEightFieldARIESStatus()
        {
            AxisStatus status = new();
            // Six values follow STR1 here and five in the next test. The two layouts map values to
            // flags in different orders, and AxisStatus tells them apart.
            status.SetAxisStatus("C\tSTR1\t2\t1\t2\t1\t0\t0\r\n");
            Assert.True(status.BUSY);
            Assert.True(status.EMERGENCY);
            Assert.True(status.ORG);
            Assert.False(status.NORG);
            Assert.False(status.CWLimit);
            Assert.True(status.CCWLimit);
        }

        [Fact]
        public void AxisStatus_ReadsSevenFieldStatusInItsOwnOrder()
        {
            AxisStatus status = new();
            status.SetAxisStatus("C\tSTR1\t1\t0\t1\t0\t1\r\n");
            Assert.True(status.BUSY);
            Assert.False(status.ORG);
            Assert.True(status.NORG);
            Assert.False(status.CCWLimit);
            Assert.True(status.CWLimit);
        }

        [Fact]
        public void AxisStatus_ReadsEmergencyFromSTR0AndPositionsFromRDPAndRDE()
        {
            AxisStatus status = new();
            // STR0 carries no axis number, yet it sets EMERGENCY. RDP and RDE values, negative
            // ones included, go to MotorPulse and EncoderPulse.
            status.SetAxisStatus("C\tSTR0\t1\t0\r\n");
            status.SetAxisStatus("C\tRDP1\t-1500\r\n");
            status.SetAxisStatus("C\tRDE1\t42\r\n");
            Assert.True(status.EMERGENCY);
            Assert.Equal(-1500, status.MotorPulse);
            Assert.Equal(42, status.EncoderPulse);
        }

        [Fact]
        public void AxisStatus_ErrorReplyChangesNothing()
        {
            AxisStatus status = new() { MotorPulse = 7 };
            // Replies starting with E change nothing: MotorPulse stays 7 and the flags stay false.
            status.SetAxisStatus("E\tRDP1\t1\r\n");
            status.SetAxisStatus("E\tSTR1\t1\t1\t3\t3\t0\t0\r\n");
            Assert.Equal(7, status.MotorPulse);
            Assert.False(status.BUSY);
            Assert.False(status.ORG);
        }

        [Fact]
        public void AxisStatus_CopyKeepsEmergencyAndTheFormattedPositions()
        {
            AxisStatus status = new()
            {
                MotorPulse = 1000,
                EncoderPulse = 998,
                EMERGENCY = true,
                MotorResolution = 0.5,
                MotorPulseDecimalPlaces = 1,
                MotorPulseOffset = 10,
                EncoderResolution = 0.25,
                EncoderPulseDecimalPlaces = 2,
                EncoderPulseOffset = -1,
            };
            // Worked numbers: 1000 × 0.5 + 10 = 510 with one decimal gives "510.0", and 998 × 0.25
            // − 1 = 248.5 with two decimals gives "248.50".
            AxisStatus copy = new(status);
            Assert.True(copy.EMERGENCY);
            Assert.Equal("510.0", copy.MotorPulseWithResolutionFormatted);
            Assert.Equal("248.50", copy.EncoderPulseWithResolutionFormatted);
        }

        [Fact]
        public void IOStatus_ReadsInputsFromRINAndOutputsFromROT()
        {
            IOStatus status = new();
            // The eight values after RIN map in order to Input0 through Input7, and those after
            // ROT to the outputs.
            status.SetIOStatus("C\tRIN\t1\t0\t0\t0\t0\t0\t0\t1\r\n");
            status.SetIOStatus("C\tROT\t0\t1\t0\t0\t0\t0\t0\t0\r\n");
            Assert.True(status.Input0);
            Assert.True(status.Input7);
            Assert.False(status.Input1);
            Assert.True(status.Output1);
            Assert.False(status.Output0);
            Assert.False(status.Output7);
        }

        [Theory]
        [InlineData("C\tIDN\tARIES\t1\t.2\t3\r\n", EquipmentName.ARIES, "1.23")]
        [InlineData("C\tIDN\tCRUX-D\t2.0\r\n", EquipmentName.CRUX_D, "2.0")]
        [InlineData("C\tIDN\tLYNX\t1\r\n", EquipmentName.Unknown, "0")]
        public void EquipmentStatus_NamesTheController(string reply, EquipmentName name, string version)
        {
            EquipmentStatus status = new();
            status.SetEquipmentStatus(reply);
            Assert.Equal(name, status.Name);
            Assert.Equal(version, status.Version);
        }
    }
}
