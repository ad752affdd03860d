/*
 * Common entry point for the RTU and TCP handlers: a request and register bytes go in, a reply
 * frame comes out.
 */
namespace ModbusLib
{
    public interface modbus
    {
        byte[] GetReceive(byte[] request, byte[] data);
    }
}
