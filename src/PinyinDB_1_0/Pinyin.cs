using System;

namespace PinyinDB_1_0
{
    // a pinyin syllable split into its segments, as PinyinDB.ParsePinyin returns it
    public class Pinyin
    {
        public String initial;
        public String medial;
        public String medial_show;
        public String final;
        public String final_show;
        public String tone;
    }
}
