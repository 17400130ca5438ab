/*
 * Converts Myanmar text between Unicode and Zawgyi. Uni2ZG runs ordered regex rules while the text
 * is still Unicode, collapses the remaining stacked pairs into glyphs and maps code points last.
 * ZG2Uni maps first and reorders afterwards. ZG2Uni relies on the static constructor having added
 * the stacked glyphs to ZgChars.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SellaLor.Converters
{
    // Myanmar text between Unicode (stored order) and Zawgyi (visual order, own glyph code points)
    public static class Converter
    {
        const string C = "[\u1000-\u1021\u103F]";
        const string Stack = "(?:\u1039[\u1000-\u1021])?";
        const string Medials = "[\u103B-\u103E]*";
        /// <summary>
        /// The same private-use code point serves as a marker inside ZG2Uni; a late ZgRules entry
        /// replaces every occurrence, so none reaches the output.
        /// </summary>
        const char Kinzi = '\uE000';

        // Unicode consonant after virama -> Zawgyi stacked glyph
        static readonly Dictionary<char, char> StackedGlyph = new Dictionary<char, char>
        {
            { '\u1000', '\u1060' }, { '\u1001', '\u1061' }, { '\u1002', '\u1062' }, { '\u1003', '\u1063' },
            { '\u1005', '\u1065' }, { '\u1006', '\u1066' }, { '\u1007', '\u1068' }, { '\u1008', '\u1069' },
            { '\u100B', '\u106C' }, { '\u100C', '\u106D' }, { '\u100F', '\u1070' }, { '\u1010', '\u1071' },
            { '\u1011', '\u1073' }, { '\u1012', '\u1075' }, { '\u1013', '\u1076' }, { '\u1014', '\u1077' },
            { '\u1015', '\u1078' }, { '\u1016', '\u1079' }, { '\u1017', '\u107A' }, { '\u1018', '\u107B' },
            { '\u1019', '\u107C' }, { '\u101C', '\u1085' }
        };

        // applied in order, Unicode -> Zawgyi
        static readonly string[][] UniRules =
        {
            new[] { "\u104E\u1004\u103A\u1038", "\u104E" },
            new[] { "\u1004\u103A\u1039(" + C + Stack + Medials + ")", "$1\u1064" },
            new[] { "(" + C + Stack + Medials + "\u1064?)\u1031", "\u1031$1" },
            new[] { "(" + C + Stack + ")(\u103B?)\u103C", "\u103C$1$2" },
            new[] { "\u1037\u103A", "\u103A\u1037" },
            new[] { "\u1064\u102D", "\u108B" }, new[] { "\u1064\u102E", "\u108C" }, new[] { "\u1064\u1036", "\u108D" },
            new[] { "\u102D\u1036", "\u108E" }, new[] { "\u103D\u103E", "\u108A" },
            new[] { "\u103E\u102F", "\u1088" }, new[] { "\u103E\u1030", "\u1089" }, new[] { "\u102B\u103A", "\u105A" },
            new[] { "\u100B\u1039\u100B", "\u1097" }, new[] { "\u100B\u1039\u100C", "\u1092" },
            new[] { "\u100D\u1039\u100D", "\u106E" }, new[] { "\u100D\u1039\u100E", "\u106F" },
            new[] { "\u100F\u1039\u100D", "\u1091" }
        };

        static readonly Dictionary<char, string> UniChars = new Dictionary<char, string>
        {
            { '\u103A', "\u1039" }, { '\u103B', "\u103A" }, { '\u103C', "\u103B" }, { '\u103D', "\u103C" },
            { '\u103E', "\u103D" }, { '\u103F', "\u1086" }
        };

        // Zawgyi code point -> Unicode characters, still in Zawgyi order
        static readonly Dictionary<char, string> ZgChars = new Dictionary<char, string>
        {
            { '\u1039', "\u103A" }, { '\u103A', "\u103B" }, { '\u107D', "\u103B" }, { '\u103B', "\u103C" },
            { '\u107E', "\u103C" }, { '\u107F', "\u103C" }, { '\u1080', "\u103C" }, { '\u1081', "\u103C" },
            { '\u1082', "\u103C" }, { '\u1083', "\u103C" }, { '\u1084', "\u103C" }, { '\u103C', "\u103D" },
            { '\u103D', "\u103E" }, { '\u1087', "\u103E" }, { '\u1033', "\u102F" }, { '\u1034', "\u1030" },
            { '\u1094', "\u1037" }, { '\u1095', "\u1037" }, { '\u108F', "\u1014" }, { '\u1090', "\u101B" },
            { '\u106A', "\u1009" }, { '\u106B', "\u100A" }, { '\u1086', "\u103F" },
            { '\u1088', "\u103E\u102F" }, { '\u1089', "\u103E\u1030" }, { '\u108A', "\u103D\u103E" },
            { '\u105A', "\u102B\u103A" }, { '\u108E', "\u102D\u1036" },
            { '\u1064', "\uE000" }, { '\u108B', "\uE000\u102D" }, { '\u108C', "\uE000\u102E" }, { '\u108D', "\uE000\u1036" },
            { '\u1091', "\u100F\u1039\u100D" }, { '\u1092', "\u100B\u1039\u100C" }, { '\u1097', "\u100B\u1039\u100B" },
            { '\u106E', "\u100D\u1039\u100D" }, { '\u106F', "\u100D\u1039\u100E" },
            { '\u1096', "\u1039\u1010\u103D" }, { '\u1093', "\u1039\u1018" }, { '\u1067', "\u1039\u1006" },
            { '\u1072', "\u1039\u1010" }, { '\u1074', "\u1039\u1011" }
        };

        // applied in order on the mapped Zawgyi text
        static readonly string[][] ZgRules =
        {
            new[] { "\u104E(?!\u1004)", "\u104E\u1004\u103A\u1038" },
            new[] { "\u103C(" + C + Stack + ")", "$1\u103C" },
            new[] { "\u103C\u103B", "\u103B\u103C" },
            new[] { "(" + C + Stack + Medials + ")\uE000", "\uE000$1" },
            new[] { "\u1031(\uE000?" + C + Stack + Medials + ")", "$1\u1031" },
            new[] { "\uE000", "\u1004\u103A\u1039" },
            new[] { "\u103A\u1037", "\u1037\u103A" },
            new[] { "\u1036\u102F", "\u102F\u1036" },
            new[] { "\u103E\u103D", "\u103D\u103E" }
        };

        static Converter()
        {
            foreach (var glyph in StackedGlyph)
            {
                ZgChars[glyph.Value] = "\u1039" + glyph.Key;
            }
        }

        public static string Uni2ZG(string text)
        {
            // Null and empty input come back as given, so null stays null.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            foreach (var rule in UniRules)
            {
                text = Regex.Replace(text, rule[0], rule[1]);
            }
            text = Regex.Replace(text, "\u1039([\u1000-\u1021])", m => StackedGlyph.TryGetValue(m.Groups[1].Value[0], out char g) ? g.ToString() : m.Value);
            return Map(text, UniChars);
        }

        public static string ZG2Uni(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // Mapping first turns each Zawgyi glyph into Unicode characters, still in visual
            // order, and expands some glyphs into two or three characters; the rules below then
            // move them into stored order.
            text = Map(text, ZgChars);
            foreach (var rule in ZgRules)
            {
                text = Regex.Replace(text, rule[0], rule[1]);
            }
            return text;
        }

        /// <summary>
        /// Makes one pass over UTF-16 code units. Each character found in the table is replaced by
        /// its string and any other is copied, and replacement output is never looked up again.
        /// </summary>
        static string Map(string text, Dictionary<char, string> table)
        {
            var sb = new StringBuilder(text.Length);
            foreach (char ch in text)
            {
                sb.Append(table.TryGetValue(ch, out string s) ? s : ch.ToString());
            }
            return sb.ToString();
        }
    }

    // the same as text.Uni2ZG() / text.ZG2Uni()
    public static class ConverterExtensions
    {
        /// <summary>
        /// Being an extension method, it can be called on a null string, and it then returns null.
        /// </summary>
        public static string Uni2ZG(this string text)
        {
            return Converter.Uni2ZG(text);
        }

        public static string ZG2Uni(this string text)
        {
            return Converter.ZG2Uni(text);
        }
    }
}
