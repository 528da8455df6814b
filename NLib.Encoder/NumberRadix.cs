/*
 * Radixes for numeric references; the encoder treats every value but Hexadecimal as decimal.
 */
using System;
using System.Text;

namespace NLib.Encoder
{
    public enum NumberRadix
    {
        Binary = 0,
        Decimal = 1,
        Hexadecimal = 2
    }
}
