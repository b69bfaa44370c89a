/*
 * Defines the classes that XmlSerializer maps to a Settings document. The document holds a Version
 * attribute and three column sets, and each column in a set has a Width and an Index. The root
 * exposes the three sets and each set exposes its columns. Every such property creates its object
 * on first read, so a caller can go from the root to ColumnsWindowClassic.ColumnFPS.Width without
 * null checks, even when that element was absent from the file. The column classes and
 * UserPreferences carry only string attributes, so values are kept exactly as written in the XML.
 */
using System.Xml.Serialization;

namespace TitloviDownloader.XmlSerialize
{

    /// <summary>
    /// The root element is named Settings, not after the class, so a document must start with a
    /// Settings element to load into this type. XmlSerializer relies on the implicit public
    /// parameterless constructor.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("Settings")]
    public class clsPostavke
    {
        //version of str app release version
        private string _appVersion;

        /// <summary>
        /// Read from and written to the Version attribute of the root. It stays null when the
        /// attribute is missing, and a null value is left out when saving.
        /// </summary>
        [XmlAttribute("Version")]
        public string AppVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        /// <summary>
        /// A missing ColumnsPodnapisi element leaves the field null after loading, and the first
        /// get then supplies an empty set. Because XmlSerializer calls this getter when writing,
        /// saving always emits the element, even if the file never had it.
        /// </summary>
        [XmlElement(ElementName = "ColumnsPodnapisi")]
        public ColumnsPodnapisi ColumnsPodnapisi
        {
            get
            {
                if (_columnsPodnapisi == null)
                {
                    _columnsPodnapisi = new ColumnsPodnapisi();
                }
                return _columnsPodnapisi;
            }
            set
            {
                // Assigning null is allowed, but the next get replaces it with a new empty set, so
                // readers never see null.
                _columnsPodnapisi = value;
            }
        }
        /// <summary>
        /// XmlSerializer ignores this private field and works only through the public property.
        /// </summary>
        private ColumnsPodnapisi _columnsPodnapisi;

        /// <summary>
        /// Uses the same lazy pattern for the web set. The set has its own field, so editing its
        /// columns leaves the other two sets untouched unless one object is assigned to both.
        /// </summary>
        [XmlElement(ElementName = "ColumnsWindowWeb")]
        public ColumnsWindowWeb ColumnsWindowWeb
        {
            get
            {
                if (_columnsWindowWeb == null)
                {
                    _columnsWindowWeb = new ColumnsWindowWeb();
                }
                return _columnsWindowWeb;
            }
            set
            {
                _columnsWindowWeb = value;
            }
        }
        private ColumnsWindowWeb _columnsWindowWeb;

        /// <summary>
        /// This is the classic set, the only one of the three with Year, Release and BrojCD
        /// columns.
        /// </summary>
        [XmlElement(ElementName = "ColumnsWindowClassic")]
        public ColumnsWindowClassic ColumnsWindowClassic
        {
            get
            {
                if (_columnsWindowClassic == null)
                {
                    _columnsWindowClassic = new ColumnsWindowClassic();
                }
                return _columnsWindowClassic;
            }
            set
            {
                _columnsWindowClassic = value;
            }
        }
        private ColumnsWindowClassic _columnsWindowClassic;

    }

    /// <summary>
    /// Holds seven columns, each written as a child element named after its property. The lazy
    /// getters mean a file may list only some of them and the rest still come back as objects.
    /// </summary>
    public class ColumnsPodnapisi
    {
        /// <summary>
        /// Declaring these fields in a different order from the properties has no effect on the
        /// XML, since only public members are serialized.
        /// </summary>
        private ColumnTitle _columnTitle; 
        private ColumnLanguage _columnLanguage;
        private ColumnUploader _columnUploader;
        private ColumnFPS _columnFPS;
        private ColumnRating _columnRating;
        private ColumnUploadDate _columnUploadDate;
        private ColumnDownloadCount _columnDownloadCount;

        /// <summary>
        /// Each column getter follows one rule: when the field is null it creates an object with
        /// null Width and Index, so a column absent from the file never reads as null.
        /// </summary>
        [XmlElement(ElementName = "ColumnDownloadCount")]
        public ColumnDownloadCount ColumnDownloadCount
        {
            get
            {
                if (_columnDownloadCount == null)
                {
                    _columnDownloadCount = new ColumnDownloadCount();
                }
                return _columnDownloadCount;
            }
            set
            {
                _columnDownloadCount = value;
            }
        }

        /// <summary>
        /// ElementName must stay equal to the element name already in saved files. If it changes,
        /// existing files lose this column's values on load without any error.
        /// </summary>
        [XmlElement(ElementName = "ColumnUploadDate")]
        public ColumnUploadDate ColumnUploadDate
        {
            get
            {
                if (_columnUploadDate == null)
                {
                    _columnUploadDate = new ColumnUploadDate();
                }
                return _columnUploadDate;
            }
            set
            {
                _columnUploadDate = value;
            }
        }
        
        [XmlElement(ElementName = "ColumnRating")]
        public ColumnRating ColumnRating
        {
            get
            {
                if (_columnRating == null)
                {
                    _columnRating = new ColumnRating();
                }
                return _columnRating;
            }
            set
            {
                _columnRating = value;
            }
        }

        /// <summary>
        /// ColumnFPS is the same type in all three sets, so its attributes have the same shape
        /// wherever it appears.
        /// </summary>
        [XmlElement(ElementName = "ColumnFPS")]
        public ColumnFPS ColumnFPS
        {
            get
            {
                if (_columnFPS == null)
                {
                    _columnFPS = new ColumnFPS();
                }
                return _columnFPS;
            }
            set
            {
                _columnFPS = value;
            }
        }

        [XmlElement(ElementName = "ColumnUploader")]
        public ColumnUploader ColumnUploader
        {
            get
            {
                if (_columnUploader == null)
                {
                    _columnUploader = new ColumnUploader();
                }
                return _columnUploader;
            }
            set
            {
                _columnUploader = value;
            }
        }

        [XmlElement(ElementName = "ColumnLanguage")]
        public ColumnLanguage ColumnLanguage
        {
            get
            {
                if (_columnLanguage == null)
                {
                    _columnLanguage = new ColumnLanguage();
                }
                return _columnLanguage;
            }
            set
            {
                _columnLanguage = value;
            }
        }

        /// <summary>
        /// If the file has no ColumnTitle here, this getter returns an empty ColumnTitle instead of
        /// null.
        /// </summary>
        [XmlElement(ElementName = "ColumnTitle")]
        public ColumnTitle ColumnTitle
        {
            get
            {
                if (_columnTitle == null)
                {
                    _columnTitle = new ColumnTitle();
                }
                return _columnTitle;
            }
            set
            {
                _columnTitle = value;
            }
        }
    }

    /// <summary>
    /// Has the same seven column types and element names as ColumnsPodnapisi. It is a separate
    /// class, so its values live under the ColumnsWindowWeb element and load independently.
    /// </summary>
    public class ColumnsWindowWeb
    {
        private ColumnTitle _columnTitle;
        private ColumnLanguage _columnLanguage;
        private ColumnUploader _columnUploader;
        private ColumnFPS _columnFPS;
        private ColumnRating _columnRating;
        private ColumnUploadDate _columnUploadDate;
        private ColumnDownloadCount _columnDownloadCount;

        [XmlElement(ElementName = "ColumnDownloadCount")]
        public ColumnDownloadCount ColumnDownloadCount
        {
            get
            {
                if (_columnDownloadCount == null)
                {
                    _columnDownloadCount = new ColumnDownloadCount();
                }
                return _columnDownloadCount;
            }
            set
            {
                _columnDownloadCount = value;
            }
        }

        [XmlElement(ElementName = "ColumnUploadDate")]
        public ColumnUploadDate ColumnUploadDate
        {
            get
            {
                if (_columnUploadDate == null)
                {
                    _columnUploadDate = new ColumnUploadDate();
                }
                return _columnUploadDate;
            }
            set
            {
                _columnUploadDate = value;
            }
        }
        
        /// <summary>
        /// The rating column of the web set is created lazily like the rest.
        /// </summary>
        [XmlElement(ElementName = "ColumnRating")]
        public ColumnRating ColumnRating
            {
                get
                {
                    if (_columnRating == null)
                    {
                        _columnRating = new ColumnRating();
                    }
                    return _columnRating;
                }
                set
                {
                    _columnRating = value;
                }
            }

        [XmlElement(ElementName = "ColumnFPS")]
        public ColumnFPS ColumnFPS
        {
            get
            {
                if (_columnFPS == null)
                {
                    _columnFPS = new ColumnFPS();
                }
                return _columnFPS;
            }
            set
            {
                _columnFPS = value;
            }
        }

        [XmlElement(ElementName = "ColumnUploader")]
        public ColumnUploader ColumnUploader
        {
            get
            {
                if (_columnUploader == null)
                {
                    _columnUploader = new ColumnUploader();
                }
                return _columnUploader;
            }
            set
            {
                _columnUploader = value;
            }
        }

        [XmlElement(ElementName = "ColumnLanguage")]
        public ColumnLanguage ColumnLanguage
        {
            get
            {
                if (_columnLanguage == null)
                {
                    _columnLanguage = new ColumnLanguage();
                }
                return _columnLanguage;
            }
            set
            {
                _columnLanguage = value;
            }
        }

        [XmlElement(ElementName = "ColumnTitle")]
        public ColumnTitle ColumnTitle
        {
            get
            {
                if (_columnTitle == null)
                {
                    _columnTitle = new ColumnTitle();
                }
                return _columnTitle;
            }
            set
            {
                _columnTitle = value;
            }
        }

    }

    /// <summary>
    /// Holds ten columns: the seven shared with the other sets plus Year, Release and BrojCD.
    /// </summary>
    public class ColumnsWindowClassic
    {
        private ColumnTitle _columnTitle;
        private ColumnLanguage _columnLanguage;
        private ColumnYear _columnYear;
        private ColumnUploader _columnUploader;
        private ColumnRelease _columnRelease;
        private ColumnBrojCD _columnBrojCD;
        private ColumnFPS _columnFPS;
        private ColumnRating _columnRating;
        private ColumnUploadDate _columnUploadDate;
        private ColumnDownloadCount _columnDownloadCount;

        [XmlElement(ElementName = "ColumnDownloadCount")]
        public ColumnDownloadCount ColumnDownloadCount
        {
            get
            {
                if (_columnDownloadCount == null)
                {
                    _columnDownloadCount = new ColumnDownloadCount();
                }
                return _columnDownloadCount;
            }
            set
            {
                _columnDownloadCount = value;
            }
        }

        [XmlElement(ElementName = "ColumnUploadDate")]
        public ColumnUploadDate ColumnUploadDate
        {
            get
            {
                if (_columnUploadDate == null)
                {
                    _columnUploadDate = new ColumnUploadDate();
                }
                return _columnUploadDate;
            }
            set
            {
                _columnUploadDate = value;
            }
        }

        [XmlElement(ElementName = "ColumnRating")]
        public ColumnRating ColumnRating
        {
            get
            {
                if (_columnRating == null)
                {
                    _columnRating = new ColumnRating();
                }
                return _columnRating;
            }
            set
            {
                _columnRating = value;
            }
        }

        [XmlElement(ElementName = "ColumnFPS")]
        public ColumnFPS ColumnFPS
        {
            get
            {
                if (_columnFPS == null)
                {
                    _columnFPS = new ColumnFPS();
                }
                return _columnFPS;
            }
            set
            {
                _columnFPS = value;
            }
        }

        /// <summary>
        /// Only this set has a BrojCD property. A ColumnBrojCD element placed under either of the
        /// other sets is skipped by XmlSerializer on load, without an exception.
        /// </summary>
        [XmlElement(ElementName = "ColumnBrojCD")]
        public ColumnBrojCD ColumnBrojCD
        {
            get
            {
                if (_columnBrojCD == null)
                {
                    _columnBrojCD = new ColumnBrojCD();
                }
                return _columnBrojCD;
            }
            set
            {
                _columnBrojCD = value;
            }
        }

        /// <summary>
        /// Release is another column that only this set carries.
        /// </summary>
        [XmlElement(ElementName = "ColumnRelease")]
        public ColumnRelease ColumnRelease
        {
            get
            {
                if (_columnRelease == null)
                {
                    _columnRelease = new ColumnRelease();
                }
                return _columnRelease;
            }
            set
            {
                _columnRelease = value;
            }
        }

        [XmlElement(ElementName = "ColumnUploader")]
        public ColumnUploader ColumnUploader
        {
            get
            {
                if (_columnUploader == null)
                {
                    _columnUploader = new ColumnUploader();
                }
                return _columnUploader;
            }
            set
            {
                _columnUploader = value;
            }
        }

        /// <summary>
        /// Year is likewise present only here. An element missing from the file yields an object
        /// with null attributes.
        /// </summary>
        [XmlElement(ElementName = "ColumnYear")]
        public ColumnYear ColumnYear
        {
            get
            {
                if (_columnYear == null)
                {
                    _columnYear = new ColumnYear();
                }
                return _columnYear;
            }
            set
            {
                _columnYear = value;
            }
        }

        [XmlElement(ElementName = "ColumnLanguage")]
        public ColumnLanguage ColumnLanguage
        {
            get
            {
                if (_columnLanguage == null)
                {
                    _columnLanguage = new ColumnLanguage();
                }
                return _columnLanguage;
            }
            set
            {
                // Assigning null here is undone by the getter on the next read, as in every other
                // column property.
                _columnLanguage = value;
                    }
        }

        [XmlElement(ElementName = "ColumnTitle")]
        public ColumnTitle ColumnTitle
        {
            get
            {
                if (_columnTitle == null)
                {
                    _columnTitle = new ColumnTitle();
                }
                return _columnTitle;
            }
            set
            {
                _columnTitle = value;
            }
        }

    }

    /// <summary>
    /// Holds one column's Width and Index as strings taken from XML attributes. For example, a
    /// ColumnRating element with Width="90" Index="4" gives Width "90" and Index "4". Nothing
    /// checks that they are numeric, so a value like "wide" is stored as is.
    /// </summary>
    public class ColumnRating
    {
        /// <summary>
        /// Both fields stay null when their attribute is absent, and null attributes are omitted
        /// when writing.
        /// </summary>
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        /// <summary>
        /// Nothing in these classes stops two columns of one set from having the same Index or
        /// leaving gaps.
        /// </summary>
        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }

    /// <summary>
    /// Has the same Width and Index pair as ColumnRating but is its own type, so it maps to an
    /// element with its own name.
    /// </summary>
    public class ColumnUploadDate
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }

    /// <summary>
    /// An empty attribute such as Width="" loads as an empty string, not null. Only a missing
    /// attribute gives null.
    /// </summary>
    public class ColumnDownloadCount
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }

    

    /// <summary>
    /// All three sets use this type, and each set creates its own instance on first read.
    /// </summary>
    public class ColumnFPS
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

    }

    /// <summary>
    /// ColumnsWindowClassic is the only set above that holds this type.
    /// </summary>
    public class ColumnRelease
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }

    /// <summary>
    /// ColumnsWindowClassic is also the only holder of this type. Its attributes follow the same
    /// string rules as the other columns.
    /// </summary>
    public class ColumnBrojCD
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

    }

    /// <summary>
    /// All three sets include an uploader column of this type.
    /// </summary>
    public class ColumnUploader
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        /// <summary>
        /// Index is plain text here. Whoever reads it decides how it maps to a column position.
        /// </summary>
        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

    }

    /// <summary>
    /// This type appears only under ColumnsWindowClassic.
    /// </summary>
    public class ColumnYear
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

    }

    /// <summary>
    /// All three sets hold a ColumnLanguage. Its values are independent in each set.
    /// </summary>
    public class ColumnLanguage
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

    }

    /// <summary>
    /// All three sets use this title column. The getters in each set guarantee an instance even
    /// when the file omits it.
    /// </summary>
    public class ColumnTitle
    {
        private string _index;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Index")]
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }

    /// <summary>
    /// Stores window placement and state as five string attributes. It has no XmlRoot attribute, so
    /// when serialized on its own its root element takes the class name. No property of clsPostavke
    /// uses this type.
    /// </summary>
    public class UserPreferences
    {
        private string _state;
        private string _left;
        private string _top;
        private string _height;
        private string _width;

        [XmlAttribute("Width")]
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [XmlAttribute("Height")]
        public string Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        /// <summary>
        /// Top and Left are kept as text, so no number format or culture is applied when loading or
        /// saving them.
        /// </summary>
        [XmlAttribute("Top")]
        public string Top
        {
            get
            {
                return _top;
            }
            set
            {
                _top = value;
            }
        }

        [XmlAttribute("Left")]
        public string Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }

        /// <summary>
        /// State is a free-form string. Nothing here maps it to a window-state value.
        /// </summary>
        [XmlAttribute("State")]
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

    }

}
