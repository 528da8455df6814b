/*
 * Converts text to and from HTML character references using a fixed table of named entities, which
 * the static constructor loads into two lookup dictionaries. Encode walks the string one UTF-16
 * unit at a time and emits a named entity if one exists, else a numeric reference for units above
 * 128, else the raw character; EncoderOption picks the numeric radix. Decode scans for '&'
 * followed by ';' and resolves names through the reverse dictionary and numbers into one char or a
 * surrogate pair. Anything Decode cannot resolve is copied back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NLib.Encoder
{
    public static class HtmlEncoder
    {
        /// <summary>
        /// Name to code point, read only by Decode; keys use the default ordinal comparer, so
        /// "eacute" and "Eacute" are different entries and "AMP" is not found.
        /// </summary>
        private static readonly Dictionary<string, int> e2i = new Dictionary<string, int>();
        /// <summary>
        /// Code point to name, read only by Encode, which looks a char up through its implicit
        /// conversion to int.
        /// </summary>
        private static readonly Dictionary<int, string> i2e = new Dictionary<int, string>();
        /// <summary>
        /// Decode ends a reference at the first of these after its '&amp;'.
        /// </summary>
        private static readonly char[] referenceEnds = { ';', '&' };
        /// <summary>
        /// Each name and each code point must appear once, because Dictionary.Add throws on a
        /// duplicate key and the class would then fail to initialize.
        /// </summary>
        private static Tuple<string, int>[] entities = new Tuple<string, int>[] {
            new Tuple<string, int>("quot", 0x22),new Tuple<string, int>("amp", 0x26),new Tuple<string, int>("lt", 0x3c),new Tuple<string, int>("gt", 0x3e),new Tuple<string, int>("nbsp", 0xa0),
            new Tuple<string, int>("copy", 0xa9),new Tuple<string, int>("reg", 0xae),new Tuple<string, int>("Agrave", 0xc0),new Tuple<string, int>("Aacute", 0xc1),new Tuple<string, int>("Acirc", 0xc2),
            new Tuple<string, int>("Atilde", 0xc3),new Tuple<string, int>("Auml", 0xc4),new Tuple<string, int>("Aring", 0xc5),new Tuple<string, int>("AElig", 0xc6),new Tuple<string, int>("Ccedil", 0xc7),
            new Tuple<string, int>("Egrave", 0xc8),new Tuple<string, int>("Eacute", 0xc9),new Tuple<string, int>("Ecirc", 0xca),new Tuple<string, int>("Euml", 0xcb),new Tuple<string, int>("Igrave", 0xcc),
            new Tuple<string, int>("Iacute", 0xcd),new Tuple<string, int>("Icirc", 0xce),new Tuple<string, int>("Iuml", 0xcf),new Tuple<string, int>("ETH", 0xd0),new Tuple<string, int>("Ntilde", 0xd1),
            new Tuple<string, int>("Ograve", 0xd2),new Tuple<string, int>("Oacute", 0xd3),new Tuple<string, int>("Ocirc", 0xd4),new Tuple<string, int>("Otilde", 0xd5),new Tuple<string, int>("Ouml", 0xd6),
            new Tuple<string, int>("Oslash", 0xd8),new Tuple<string, int>("Ugrave", 0xd9),new Tuple<string, int>("Uacute", 0xda),new Tuple<string, int>("Ucirc", 0xdb),new Tuple<string, int>("Uuml", 0xdc),
            new Tuple<string, int>("Yacute", 0xdd),new Tuple<string, int>("THORN", 0xde),new Tuple<string, int>("szlig", 0xdf),new Tuple<string, int>("agrave", 0xe0),new Tuple<string, int>("aacute", 0xe1),
            new Tuple<string, int>("acirc", 0xe2),new Tuple<string, int>("atilde", 0xe3),new Tuple<string, int>("auml", 0xe4),new Tuple<string, int>("aring", 0xe5),new Tuple<string, int>("aelig", 0xe6),
            new Tuple<string, int>("ccedil", 0xe7),new Tuple<string, int>("egrave", 0xe8),new Tuple<string, int>("eacute", 0xe9),new Tuple<string, int>("ecirc", 0xea),new Tuple<string, int>("euml", 0xeb),
            new Tuple<string, int>("igrave", 0xec),new Tuple<string, int>("iacute", 0xed),new Tuple<string, int>("icirc", 0xee),new Tuple<string, int>("iuml", 0xef),new Tuple<string, int>("eth", 0xf0),
            new Tuple<string, int>("ntilde", 0xf1),new Tuple<string, int>("ograve", 0xf2),new Tuple<string, int>("oacute", 0xf3),new Tuple<string, int>("ocirc", 0xf4),new Tuple<string, int>("otilde", 0xf5),
            new Tuple<string, int>("ouml", 0xf6),new Tuple<string, int>("oslash", 0xf8),new Tuple<string, int>("ugrave", 0xf9),new Tuple<string, int>("uacute", 0xfa),new Tuple<string, int>("ucirc", 0xfb),
            new Tuple<string, int>("uuml", 0xfc),new Tuple<string, int>("yacute", 0xfd),new Tuple<string, int>("thorn", 0xfe),new Tuple<string, int>("yuml", 0xff),new Tuple<string, int>("euro", 0x20ac),
        };

        /// <summary>
        /// Runs once before the first call to Encode or Decode, so both dictionaries are full
        /// before either is read.
        /// </summary>
        static HtmlEncoder()
        {
            for (int i = 0; i < entities.Length; i++)
            {
                Tuple<string, int> tuple = entities[i];
                e2i.Add(tuple.Item1, tuple.Item2);
                i2e.Add(tuple.Item2, tuple.Item1);
            }
        }

        /// <summary>
        /// Uses the shared default option, so numeric references come out in decimal unless that
        /// instance has been changed.
        /// </summary>
        public static string Encode(string value)
            => Encode(value, EncoderOption.Default);

        /// <summary>
        /// The value must not be null, since its Length is read directly; option is only read for
        /// characters that need a numeric reference.
        /// </summary>
        public static string Encode(string value, EncoderOption option)
        {
            StringBuilder sb = new StringBuilder();
            // Characters outside the BMP arrive as two surrogate units, each above 128, so each
            // gets its own reference, e.g. U+1F600 gives "&#55357;&#56832;".
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                string result;
                if (!i2e.TryGetValue(c, out result))
                {
                    // A character at 128 or below with no entry is copied as is. Anything above
                    // becomes numeric, e.g. U+0101 gives "&#257;" in decimal or "&#x101;" in
                    // hexadecimal.
                    if (c > 128)
                        sb.Append("&#" + GetRadixStringFromInt32(c, option.NumberRadix) + ";");
                    else
                        sb.Append(c);
                }
                else
                {
                    // A named entity always wins over the numeric form, e.g. 0xE9 gives
                    // "&eacute;".
                    sb.Append("&" + result + ";");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The value must not be null; named lookups are exact and case-sensitive, and unknown or
        /// malformed references are left as written.
        /// </summary>
        public static string Decode(string value)
        {
            StringBuilder sb = new StringBuilder();
            int index = 0;
            while (index < value.Length)
            {
                char c = value[index];
                if (c == '&')
                {
                    // Without a ';' before the next '&' only the '&' is copied. Scanning then
                    // carries on at the next character, so the rest of the text is still decoded.
                    int end = value.IndexOfAny(referenceEnds, index + 1);
                    // Covers both a trailing '&' with nothing after it and a '&' whose next
                    // terminator is another '&'.
                    if (end == -1 || value[end] == '&')
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        // The text between '&' and ';', e.g. "&#x1F600;" gives "#x1F600". "&;"
                        // gives an empty string and is copied back verbatim.
                        string entity = value.Substring(index + 1, end - index - 1);
                        // Only a leading '#' makes a numeric reference; any other text is tried as
                        // a name.
                        if (entity.Length > 0 && entity[0] == '#')
                        {
                            uint code;
                            // A second character of 'x' or 'X' selects hexadecimal; anything else
                            // is parsed as decimal. Parsing uses the invariant culture so the
                            // current locale cannot change the result. A value above U+10FFFF is no
                            // character, so it fails too.
                            bool result = !(entity.Length > 1 && (entity[1] == 'x' || entity[1] == 'X')) ?
                                    uint.TryParse(entity.Substring(1), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out code) :
                                    uint.TryParse(entity.Substring(2), NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out code);
                            if (result && code <= 0x10ffff)
                            {
                                // Any value up to 0xFFFF becomes one char, including surrogate
                                // values, so "&#55357;" yields a lone surrogate.
                                if (code <= 0xffff)
                                {
                                    sb.Append((char)code);
                                }
                                else
                                {
                                    char leadingSurrogate, trailingSurrogate;
                                    // Example: "&#x1F600;" parses to 0x1F600 and is appended as
                                    // the pair 0xD83D, 0xDE00.
                                    ConvertSmpToUtf16(code, out leadingSurrogate, out trailingSurrogate);
                                    sb.Append(leadingSurrogate);
                                    sb.Append(trailingSurrogate);
                                }
                            }
                            else
                            {
                                // Decoding failed entirely, just append chars verbatim
                                sb.Append("&" + entity + ";");
                            }
                        }
                        else
                        {
                            int code;
                            if (e2i.TryGetValue(entity, out code))
                            {
                                // The cast is lossless, since every table value fits in one UTF-16
                                // unit.
                                sb.Append((char)code);
                            }
                            else
                            {
                                // Entity not found... Fail, just append verbatim
                                sb.Append("&" + entity + ";");
                            }
                        }
                        // Moves to the ';' so the increment below resumes just after the
                        // reference.
                        index = end;
                    }
                }
                else
                    sb.Append(c);
                index++;
            }
            return sb.ToString();
        }

        #region helper methods

        /// <summary>
        /// Requires smpChar in 0x10000 to 0x10FFFF, which Decode ensures before calling; for
        /// smaller values the uint subtraction would wrap.
        /// </summary>
        private static void ConvertSmpToUtf16(
                               uint smpChar,
                               out char leadingSurrogate,
                               out char trailingSurrogate)
        {
            // Subtracting 0x10000 leaves a 20-bit value; the upper 10 bits pick the leading
            // surrogate and the lower 10 bits the trailing one.
            int utf32 = (int)(smpChar - 0x10000);
            // For 0x1F600: 0xF600 / 0x400 = 61, and 0xD800 + 61 = 0xD83D.
            leadingSurrogate = (char)((utf32 / 0x400) + 0xD800);
            // For 0x1F600: 0xF600 % 0x400 = 0x200, and 0xDC00 + 0x200 = 0xDE00.
            trailingSurrogate = (char)((utf32 % 0x400) + 0xDC00);
        }

        /// <summary>
        /// Returns the text that goes between "&amp;#" and ";"; any radix other than Hexadecimal,
        /// Binary included, falls to the decimal branch.
        /// </summary>
        private static string GetRadixStringFromInt32(int value, NumberRadix radix)
        {
            string result;
            switch (radix)
            {
                default:
                    result = value.ToString();
                    break;
                case NumberRadix.Hexadecimal:
                    // The leading "x" marks hexadecimal for Decode; e.g. 0x3A9 gives "x3A9", so
                    // Encode writes "&#x3A9;".
                    result = "x" + value.ToString("x").ToUpperInvariant();
                    break;
            }
            return result;
        }
        #endregion
    }

}
