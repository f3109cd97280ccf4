using System.IO.Ports;

namespace CDPM_CFG
{
    /// <summary>
    /// The form's serial port. Mono's SerialPort.ReadExisting waits for data when none is
    /// buffered (with the default infinite read timeout, for ever); the form calls it to purge the
    /// input before each command, so here it returns "" at once when nothing is waiting.
    /// </summary>
    class SerialLine : SerialPort
    {
        public SerialLine(System.ComponentModel.IContainer container) : base(container)
        {
        }

        public new string ReadExisting()
        {
            return (BytesToRead > 0) ? base.ReadExisting() : "";
        }
    }
}
