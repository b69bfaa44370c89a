/*
 * Builds podnapisi.net search addresses. The four GetPodnapisiUrl overloads and GetSeriesUrl all
 * pass their values to Adresa, which appends each non-empty value as an escaped name=value pair
 * after the fixed base address. A year given as an int is turned into text, so a year of 0 is sent
 * as "0" and not left out. The type is always sent, because an int's text is never empty.
 */
using System;
using System.Text;

namespace PodnapisiPlugin
{
    /// <summary>
    /// Builds the address of podnapisi.net's XML search. Values that are empty are left out of
    /// the address; pages after the first are asked for by appending &amp;page=N.
    /// </summary>
    public static class clsPodnapisiUrl
    {
        /// <summary>
        /// The base already carries sXML=1, so every later parameter can start with "&amp;".
        /// </summary>
        private const string SearchUrl = "http://www.podnapisi.net/ppodnapisi/search?sXML=1";

        public static string GetPodnapisiUrl(string name, int year, string release, string language, SearchType type)
        {
            return Adresa(name, language, year.ToString(), release, null, null, type);
        }

        public static string GetPodnapisiUrl(string name, int year, string language, SearchType type)
        {
            return Adresa(name, language, year.ToString(), null, null, null, type);
        }

        public static string GetPodnapisiUrl(string name, string release, string language, SearchType type)
        {
            return Adresa(name, language, null, release, null, null, type);
        }

        public static string GetPodnapisiUrl(string name, string language, SearchType type)
        {
            return Adresa(name, language, null, null, null, null, type);
        }

        /// <summary>
        /// A season pack asks for the season's packs, which podnapisi.net lists as episode "0".
        /// </summary>
        public static string GetSeriesUrl(string name, string language, string year, string season, string episode, string release, bool seasonPack, SearchType type)
        {
            // For example, seasonPack true with episode "5" sends sTE=0, and the episode number is
            // not used.
            return Adresa(name, language, year, release, season, seasonPack ? "0" : episode, type);
        }

        private static string Adresa(string name, string language, string year, string release, string season, string episode, SearchType type)
        {
            // Parameters are appended in the fixed order sK, sJ, sY, sR, sTS, sTE, sT. For
            // example, name "Lost", language "2", no year or release, season "1", episode "3" and
            // TVSeries give ...search?sXML=1&sK=Lost&sJ=2&sTS=1&sTE=3&sT=1.
            StringBuilder adresa = new StringBuilder(SearchUrl);
            Dodaj(adresa, "sK", name);
            Dodaj(adresa, "sJ", language);
            Dodaj(adresa, "sY", year);
            Dodaj(adresa, "sR", release);
            Dodaj(adresa, "sTS", season);
            Dodaj(adresa, "sTE", episode);
            Dodaj(adresa, "sT", ((int)type).ToString());
            return adresa.ToString();
        }

        private static void Dodaj(StringBuilder adresa, string ime, string vrijednost)
        {
            if (!string.IsNullOrEmpty(vrijednost))
            {
                // EscapeDataString percent-encodes spaces, "&" and "=". So "The Office" becomes
                // The%20Office, and a value cannot split into extra parameters.
                adresa.Append("&" + ime + "=" + Uri.EscapeDataString(vrijednost));
            }
        }
    }
}
