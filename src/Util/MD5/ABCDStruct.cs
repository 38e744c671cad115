/*
 * Groups four unsigned 32-bit words, A to D, in one value.
 */
namespace Util.MD5
{
   internal struct ABCDStruct
    {
        public uint A;
        public uint B;
        public uint C;
        public uint D;
    }
}
