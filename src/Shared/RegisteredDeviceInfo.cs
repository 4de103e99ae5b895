/*
 * Peer registered to the board: its side, raw MAC bytes and serial.
 */
namespace Shared
{
    public class RegisteredDeviceInfo
    {
        public SIDE BoardSide { get; set; }

        public byte[] MacId { get; set; }

        public string Sn { get; set; }
    }
}
