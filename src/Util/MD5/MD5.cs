/*
 * Computes an MD5 digest of a string's UTF-8 bytes. It pads the bytes into whole 64-byte blocks,
 * runs the 64 steps of the four rounds over each block and prints the four chained words as hex.
 * The per-step constants are built once in the static constructor. FentevanService.SendRequest
 * uses the result as the sig parameter.
 */
using System;
using System.Text;

namespace Util.MD5
{
    /// <summary>
    /// MD5 (RFC 1321) of a UTF-8 string, for the request signature: the phone's runtime has none.
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// Left rotations of each round, four per round.
        /// </summary>
        private static readonly int[] shifts = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };

        /// <summary>
        /// T[i] = floor(2^32 * |sin(i + 1)|).
        /// </summary>
        private static readonly uint[] T = new uint[64];

        /// <summary>
        /// Runs once, before the first digest, so every call shares the same 64 constants.
        /// </summary>
        static MD5()
        {
            for (int i = 0; i < 64; i++)
            {
                // The product lies below 2^32, so the cast truncates it to the whole part.
                T[i] = (uint)(long)(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
            }
        }

        /// <summary>
        /// Returns the digest as 32 lowercase hex digits.
        /// </summary>
        public static string GetMd5String(string input)
        {
            byte[] data = Encoding.UTF8.GetBytes(input);
            // Padding: 0x80, zeros up to 56 bytes mod 64, then the length in bits, little endian.
            int length = ((data.Length + 8) / 64 + 1) * 64;
            byte[] message = new byte[length];
            // The new array is all zeros, so only the marker and the length need writing.
            Array.Copy(data, message, data.Length);
            message[data.Length] = 0x80;
            long bits = (long)data.Length * 8;
            for (int i = 0; i < 8; i++)
            {
                message[length - 8 + i] = (byte)(bits >> (8 * i));
            }

            ABCDStruct abcd = new ABCDStruct { A = 0x67452301, B = 0xefcdab89, C = 0x98badcfe, D = 0x10325476 };
            uint[] x = new uint[16];
            for (int block = 0; block < length; block += 64)
            {
                for (int i = 0; i < 16; i++)
                {
                    int at = block + i * 4;
                    // Each 32-bit word is read little endian, the lowest byte first.
                    x[i] = (uint)(message[at] | message[at + 1] << 8 | message[at + 2] << 16 | message[at + 3] << 24);
                }

                // Working registers for this block; the chaining values are updated only after all
                // 64 steps.
                uint a = abcd.A, b = abcd.B, c = abcd.C, d = abcd.D;
                for (int i = 0; i < 64; i++)
                {
                    uint f;
                    int g;
                    if (i < 16)
                    {
                        f = (b & c) | (~b & d);
                        g = i;
                    }
                    else if (i < 32)
                    {
                        f = (d & b) | (~d & c);
                        // Rounds two to four take the message words in a permuted order; for
                        // example, at i = 17, g = 86 % 16 = 6.
                        g = (5 * i + 1) % 16;
                    }
                    else if (i < 48)
                    {
                        f = b ^ c ^ d;
                        g = (3 * i + 5) % 16;
                    }
                    else
                    {
                        f = c ^ (b | ~d);
                        g = (7 * i) % 16;
                    }

                    // The uint additions wrap modulo 2^32, as MD5 requires.
                    uint sum = a + f + T[i] + x[g];
                    // Picks the round's row of four shifts and the step's place in it; for
                    // example, i = 17 gives 4 + 1 = 5, a shift of 9.
                    int s = shifts[i / 16 * 4 + i % 4];
                    // Moves the registers one place each step, with the new value going to b.
                    a = d;
                    d = c;
                    c = b;
                    b = b + ((sum << s) | (sum >> (32 - s)));
                }

                // Adds this block's result to the chaining values, which feed the next block.
                abcd.A += a;
                abcd.B += b;
                abcd.C += c;
                abcd.D += d;
            }

            var hex = new StringBuilder();
            foreach (uint word in new[] { abcd.A, abcd.B, abcd.C, abcd.D })
            {
                for (int i = 0; i < 4; i++)
                {
                    // Each word is printed lowest byte first, so the initial A, 0x67452301, would
                    // print as 01234567.
                    hex.Append(((word >> (8 * i)) & 0xff).ToString("x2"));
                }
            }
            return hex.ToString();
        }
    }
}
