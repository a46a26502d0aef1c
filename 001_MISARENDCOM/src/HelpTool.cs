/*
 * Both checks reject null and empty strings, then test each character against ASCII ranges.
 */
namespace MISAREN.DCOM
{
    /// <summary>
    /// 字符串检查
    /// </summary>
    public static class HelpTool
    {
        /// <summary>非空且只有英文字母和数字</summary>
        public static bool AllLetterDigitString(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (!(c >= '0' && c <= '9' || c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z')) return false;
            return true;
        }

        /// <summary>非空且只有数字</summary>
        public static bool AllDigitString(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (c < '0' || c > '9') return false;
            return true;
        }
    }
}
