using System;

namespace TitloviDownloader
{
    public class Rss
    {
        #region Public variables

        /// <summary>
        /// Basic structure for XML, used for passing data to datatable and listview
        /// </summary>
        [Serializable]
        public struct Items
        {
            /// <summary>
            /// Because the struct is marked Serializable, any field added here must also be
            /// serializable.
            /// </summary>
            public DateTime Date;
            public String Title;
            public String Description;
            public String Link;
            public String Author;
        }

        #endregion
    }
}
