namespace CodeExtensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Parses a whole number such as a version part; text that is not one throws.
        /// </summary>
        public static int ToInt(this string str)
        {
            return int.Parse(str);
        }

        /// <summary>
        /// A tagged text names its text by a LocalisedText key, as product display names do; the
        /// key gives the text of the selected language. Text that is no key comes back as it is,
        /// with its [br] tags turned into line breaks.
        /// </summary>
        public static string FromTagged(this string str)
        {
            return LocalisedText.GetInstance()[str];
        }
    }
}
