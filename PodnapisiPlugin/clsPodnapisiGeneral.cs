namespace PodnapisiPlugin
{
    /// <summary>
    /// Translates between the languages the program lists and podnapisi.net's language ids.
    /// </summary>
    public static class clsPodnapisiGeneral
    {
        /// <summary>
        /// From the visible name in the language combo to the id the search sends. "All" gives an
        /// empty id, so the search is not limited to one language.
        /// </summary>
        public static string GetLanguageCode(string language)
        {
            switch (language)
            {
                case "Bosanski":
                    return "10";
                case "Hrvatski":
                    return "38";
                case "Cirilica":
                case "Srpski":
                    return "36";
                case "English":
                    return "2";
                case "Makedonski":
                    return "35";
                case "Slovenski":
                    return "1";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// From podnapisi.net's language id to the short code the flag columns use; null for a
        /// language the program does not list.
        /// </summary>
        public static string GetLanguageName(int languageId)
        {
            switch (languageId)
            {
                case 1:
                    return "si";
                case 2:
                    return "en";
                case 10:
                    return "ba";
                case 35:
                    return "mk";
                case 36:
                    return "sr";
                case 38:
                    return "hr";
                default:
                    return null;
            }
        }
    }
}
