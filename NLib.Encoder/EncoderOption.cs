/*
 * Carries the radix Encode uses for numeric references; it starts as decimal, and Default shares
 * one instance.
 */
using System;
using System.Text;

namespace NLib.Encoder
{
    public class EncoderOption
    {
        public NumberRadix NumberRadix { get; set; }

        public EncoderOption()
        {
            NumberRadix = NumberRadix.Decimal;
        }

        public static readonly EncoderOption Default = new EncoderOption();
    }
}
