/*
 * Static pinyin helpers that turn tone-marked text into plain letters with a tone digit, split a
 * syllable into initial, medial, final and tone, and rebuild the tone-marked form. ParsePinyin
 * runs UnicodeToPlain first, and PinyinToUnicode builds on ParsePinyin's result. Results are
 * cached in the static table s_PinyinToUnicode, so that table grows and is shared by every caller.
 * In the plain form, "v" stands for ü.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

namespace PinyinDB_1_0
{
    public static class PinyinDB
    {
        // dictionary to map pinyin with tone to unicode
        private static Dictionary<String, String> s_PinyinToUnicode = new Dictionary<string, string>()
        {
            {"a1", "ā"},
            {"a2", "á"},
            {"a3", "ǎ"},
            {"a4", "à"},
            {"o1", "ō"},
            {"o2", "ó"},
            {"o3", "ǒ"},
            {"o4", "ò"},
            {"e1", "ē"},
            {"e2", "é"},
            {"e3", "ě"},
            {"e4", "è"},
            {"i1", "ī"},
            {"i2", "í"},
            {"i3", "ǐ"},
            {"i4", "ì"},
            {"u1", "ū"},
            {"u2", "ú"},
            {"u3", "ǔ"},
            {"u4", "ù"},
            {"v1", "ǖ"},
            {"v2", "ǘ"},
            {"v3", "ǚ"},
            {"v4", "ǜ"},
            {"v", "ü"},
        };
        // dictionary to map unicode to pinyin with tone, lazy evaluation
        private static Dictionary<string, string> s_PinyinFromUnicode = null;

        #region Pinyin splitting

        // all the initials
        private static HashSet<string> c_initals = new HashSet<string>
        {
            "b", "p", "m", "f", "d", "t", "n", "l", "g", "k", "h", "j", "q", "x", "zh", "ch", "sh", "r", "z", "c", "s", "y", "w",
        };

        // all the finals
        private static HashSet<string> c_finals = new HashSet<string>
        {
            "a", "o", "e", "i", "u", "v", "ai", "ei", "ui", "ao", "ou", "iu", "ie", "ve", "er",
            "an", "en", "in", "un", "vn", "ang", "eng", "ing", "ong", "ue",
        };

        // all the medials
        private static HashSet<string> c_medials = new HashSet<string>
        {
            "i", "u", "v",
        };

        // all the tones
        private static HashSet<char> c_tones = new HashSet<char>
        {
            '1', '2', '3', '4'
        };

        // all the single finals
        private static HashSet<char> c_single_finals = new HashSet<char>
        {
            'a', 'o', 'e', 'i', 'u', 'v',
        };

        // for initials j q x y, 'u' should be converted to 'v'
        private static HashSet<string> c_special_initials = new HashSet<string>
        {
            "j", "q", "x", "y",
        };

        /// <summary>
        /// Maps u-forms to v-forms after j, q, x and y, where a written u is really ü.
        /// </summary>
        private static Dictionary<string, string> c_u2v = new Dictionary<string, string>
        {
            {"u", "v" },
            {"ue", "ve" },
            {"un", "vn" },
        };

        /// <summary>
        /// Turns a stored v-form back into the u spelling shown after j, q, x and y.
        /// </summary>
        private static Dictionary<string, string> c_v2u = new Dictionary<string, string>
        {
            {"v", "u" },
            {"ve", "ue" },
            {"vn", "un" },
        };

        public static bool IsInitial(string s)
        {
            return c_initals.Contains(s);
        }

        public static bool IsMedial(string   s)
        {
            return c_medials.Contains(s);
        }

        public static bool IsFinal(string s)
        {
            return c_finals.Contains(s);
        }

        /// <summary>
        /// The length check keeps multi-letter strings such as "ai" from matching on their first
        /// letter.
        /// </summary>
        public static bool IsSingleFinal(string s)
        {
            return s.Length == 1 && c_single_finals.Contains(s[0]);
        }


        // convert unicode pinyin to plain pinyin
        public static string UnicodeToPlain(string pinyin)
        {
            // The reverse table is built on the first call only. Keeping only one-character values
            // means it matches the one-character slices read in the loop below.
            if (s_PinyinFromUnicode == null)
            {
                // dictionary is shared among all PinyiDB
                s_PinyinFromUnicode = new Dictionary<string, string>();
                foreach (var item in s_PinyinToUnicode)
                {
                    if (item.Value.Length == 1)
                    {
                        s_PinyinFromUnicode[item.Value] = item.Key;
                    }
                }
            }

            String plain = "";
            String tone = "";
            for (int i = 0; i < pinyin.Length; i++)
            {
                String outChar;
                // Example: "hǎo" reads h, then ǎ mapped to "a3" (adding "a" and keeping tone "3"),
                // then o, which gives "hao3". When several marked letters appear, the last one's
                // tone wins.
                if (s_PinyinFromUnicode.TryGetValue(pinyin.Substring(i, 1), out outChar))
                {
                    plain += outChar.Substring(0, 1);
                    tone = outChar.Substring(1);
                }
                else
                {
                    plain += pinyin.Substring(i, 1);
                }
            }

            // The tone digit goes at the end of the syllable, which is the layout ParsePinyin
            // expects.
            return plain + tone;
        }

        // parse a pinyin into 4 segment, return null if invalid
        // support both unicode pinyin and plain pinyin
        public static Pinyin ParsePinyin(string pinyin)
        {
            pinyin = UnicodeToPlain(pinyin);

            // The syllable is split at its first a, o, e, i, u or v. Everything before that letter
            // is the initial, which may be empty, as in "an".
            int splitpoint = -1;
            for (int i = 0; i < pinyin.Length; i++)
            {
                if (c_single_finals.Contains(pinyin[i]))
                {
                    splitpoint = i;
                    break;
                }
            }

            // A string with none of those letters, such as "hx", cannot be a syllable.
            if (splitpoint == -1)
            {
                return null;
            }

            var result = new Pinyin();

            result.initial = pinyin.Substring(0, splitpoint);

            if (result.initial.Length > 0 && !c_initals.Contains(result.initial))
            {
                return null;
            }

            var final = pinyin.Substring(splitpoint);

            // Only 1 to 4 count as tones. In "ma5" the 5 stays in the final, "a5" fails both
            // branches, and the result is null.
            if (c_tones.Contains(final[final.Length - 1]))
            {
                result.tone = final.Substring(final.Length - 1);
                final = final.Substring(0, final.Length - 1);
            }

            // A whole final such as "ang" is taken directly. Otherwise the first letter is tried
            // as a medial, as in "xiang" split into medial "i" and final "ang".
            if (c_finals.Contains(final))
            {
                result.final = final;

                if (result.final == "ue")
                {
                    result.final = "ve";
                }

                result.final_show = result.final;

                // Example: "jue2" gives final "ue", normalized to "ve" and shown as "ue". "ju"
                // gives stored "v" and shown "u".
                if (c_special_initials.Contains(result.initial))
                {
                    String outChar;
                    if (c_u2v.TryGetValue(result.final, out outChar))
                    {
                        result.final = outChar;
                    }

                    if (c_v2u.TryGetValue(result.final, out outChar))
                    {
                        result.final_show = outChar;
                    }

                }
            }
            else
            {
                result.medial = final.Substring(0, 1);
                result.medial_show = result.medial;
                result.final = final.Substring(1);
                if (result.final == "ue")
                {
                    result.final = "ve";
                }
                result.final_show = result.final;

                // Both parts must be valid. "guang" passes with medial "u" and final "ang", while
                // an input like "bai5" gets medial "a" and is rejected.
                if (c_medials.Contains(result.medial) && c_finals.Contains(result.final))
                {
                    if (c_special_initials.Contains(result.initial))
                    {
                        String outChar;
                        // The medial is stored as v but shown as u after j, q, x and y, so "quan"
                        // keeps "u" on screen.
                        if (c_u2v.TryGetValue(result.medial, out outChar))
                        {
                            result.medial = outChar;
                        }

                        if (c_v2u.TryGetValue(result.medial, out outChar))
                        {
                            result.medial_show = outChar;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }

            return result;
        }

        #endregion

        #region Pinyin mapping

        // convert plain pinyin with tone to unicode pinyin with tone
        public static String PinyinToUnicode(String pinyin)
        {
            String result;
            // This covers single letters such as "a1" and any syllable converted before, because
            // results are written back into this table below.
            if (s_PinyinToUnicode.TryGetValue(pinyin, out result))
            {
                return result;
            }

            Pinyin splitted = ParsePinyin(pinyin);
            if (splitted == null)
            {
                return null;
            }

            // medial_show is unset when there is no medial. String concatenation treats null as
            // empty, so only the initial is used then.
            result = splitted.initial + splitted.medial_show;

            bool modified = false;
            if (!modified)
            {
                // try map 'a' and 'o' and 'e'
                var alphabets = new List<char>() { 'a', 'o', 'e', };
                // The mark goes on the first of a, o or e found in the final, tried in that order.
                // For example, "xiang3" puts it on the a, giving "xiǎng".
                foreach (var a in alphabets)
                {
                    var index = splitted.final_show.IndexOf(a);
                    if (index >= 0)
                    {
                        // Without a tone the pair has no entry, and the letter is kept unmarked.
                        var ac = splitted.final_show.Substring(index, 1) + splitted.tone;
                        String outChar;
                        if (s_PinyinToUnicode.TryGetValue(ac, out outChar))
                        {
                            ac = outChar;
                        }
                        result = result + splitted.final_show.Substring(0, index) + ac + splitted.final_show.Substring(index + 1);
                        modified = true;
                        break;
                    }
                }

            }

            // With no a, o or e, the mark goes on the rightmost i, u or v. So "gui4" becomes
            // "guì", "liu2" becomes "liú" and "lv4" becomes "lǜ".
            if (!modified)
            {
                // try map 'i', 'u', 'v'
                for (int i = splitted.final_show.Length - 1; i >= 0; --i)
                {
                    if (c_single_finals.Contains(splitted.final_show[i]))
                    {
                        var ac = splitted.final_show.Substring(i, 1) + splitted.tone;
                        String outChar;
                        if (s_PinyinToUnicode.TryGetValue(ac, out outChar))
                        {
                            ac = outChar;
                        }
                        result = result + splitted.final_show.Substring(0, i) + ac + splitted.final_show.Substring(i + 1);
                        modified = true;
                        break;
                    }
                }
            }

            // No letter was marked, so the input is rejected.
            if (modified != true)
            {
                return null;
            }

            // Any v still left, for example in a toneless syllable, is shown as ü. The stored
            // v-forms for j, q, x and y were already turned back into u for display.
            result = result.Replace("v", "ü");
            // Caching under the caller's original spelling makes the next call for the same string
            // return at the first lookup.
            s_PinyinToUnicode[pinyin] = result;

            return result;
        }
        #endregion


        /// <summary>
        /// Returns a new list each call. It holds the six single finals, then 23 initials, then 18
        /// compound finals, with v written for ü.
        /// </summary>
        public static List<string> GetPinyinBasicData()
        {

            List<string> list = new List<string>();
            list.Add("a");list.Add("o");list.Add("e");

            list.Add("i");list.Add("u");list.Add("v");

            list.Add("b");list.Add("p");list.Add("m");list.Add("f");
            list.Add("d");   list.Add("t");   list.Add("n");  list.Add("l");
            list.Add("g");    list.Add("k");  list.Add("h");
            list.Add("j");    list.Add("q");  list.Add("x");
            list.Add("z");    list.Add("c");  list.Add("s");
            list.Add("zh");   list.Add("ch"); list.Add("sh");list.Add("r");
            list.Add("y");    list.Add("w");

            // These finals match the compound entries of c_finals, except for the "ue" spelling,
            // which ParsePinyin turns into "ve".
            list.Add("ai");list.Add("ei");   list.Add("ui");
            list.Add("ao");list.Add("ou");   list.Add("iu");
            list.Add("ie");list.Add("ve");list.Add("er");

            list.Add("an");list.Add("en");   list.Add("in");
            list.Add("un");list.Add("vn");

            list.Add("ang");list.Add("eng");list.Add("ing");
            list.Add("ong");

            return list;
        }
    }
}
