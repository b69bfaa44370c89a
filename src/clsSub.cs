namespace TitloviDownloader
{
    /// <summary>
    /// One subtitle as a search read it, Titlovi or Podnapisi. A value the answer lacks stays
    /// null.
    /// </summary>
    public class clsSub
    {
        public string ID;
        public string Title;
        public string Year;
        public string ImdbId;
        public string Language;
        public string LanguageId;
        public string URL;
        public string Rating;
        public string Downloads;
        public string Uploader;
        public string UploaderId;
        public string FPS;
        /// <summary>
        /// Titlovi gives the upload date as "M/d/yyyy h:mm:ss tt", Podnapisi as Unix seconds.
        /// </summary>
        public string Time;
        public string Release;
        public string CD;
        public string Season;
        public string Episode;
        public string TvSpecial;
        public string MovieId;
        public string Format;
        public string Flags;

        public bool Author;
        public bool ExtendedEdition;
        public bool HearingEmpared;
        public bool HD;
        public bool Retail;
        public bool Unicode;
        public bool DVD;
    }
}
