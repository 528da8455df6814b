/*
 * Prints the first command-line argument, or a sample string, HTML-encoded with default options,
 * then with hexadecimal numbers, then decoded.
 */
using System;
using NLib.Encoder;

namespace NLib.Example.Encoder
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "Café & 万里长城";
            Console.WriteLine(HtmlEncoder.Encode(text));
            Console.WriteLine(HtmlEncoder.Encode(text, new EncoderOption { NumberRadix = NumberRadix.Hexadecimal }));
            // Decodes the original input text, not either encoded result printed above.
            Console.WriteLine(HtmlEncoder.Decode(text));
        }
    }
}
