/*
 * Holds a serial as a raw, publicly writable byte array.
 */
namespace GP
{
    public class CPLC
    {
        public byte[] serial;
    }
}
