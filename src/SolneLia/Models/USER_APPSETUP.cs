/*
 * Per-user, per-branch weekly setup, linked by identifier strings rather than by numeric keys or
 * navigation properties. It holds a default duration, a colour, a default type, and for each
 * weekday a start string, a finish string and an active flag.
 */
namespace SolneLia.Models
{
    using System;
    
    public class USER_APPSETUP
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public Nullable<System.DateTime> TIMESTMP { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public string USER_IDENTIFIER { get; set; }
        public Nullable<long> DEFAULT_DURATION { get; set; }
        /// <summary>
        /// Start and finish are free strings, so nothing here enforces their format, and code
        /// comparing times must parse them. A day's start and finish are paired only by name, such
        /// as MONSTART with MONFIN.
        /// </summary>
        public string MONSTART { get; set; }
        public string MONFIN { get; set; }
        public string TUESTART { get; set; }
        public string TUEFIN { get; set; }
        public string WEDSTART { get; set; }
        public string WEDFIN { get; set; }
        public string THRSTART { get; set; }
        public string THRFIN { get; set; }
        public string FRISTART { get; set; }
        public string FRIFIN { get; set; }
        public string SATSTART { get; set; }
        public string SATFIN { get; set; }
        public string SUNSTART { get; set; }
        public string SUNFIN { get; set; }
        /// <summary>
        /// Nullable, so a day can be unset as well as true or false. The flag does not depend on
        /// whether that day's strings are filled.
        /// </summary>
        public Nullable<bool> MONACTIVE { get; set; }
        public Nullable<bool> TUEACTIVE { get; set; }
        public Nullable<bool> WEDACTIVE { get; set; }
        public Nullable<bool> THRACTIVE { get; set; }
        public Nullable<bool> FRIACTIVE { get; set; }
        public Nullable<bool> SATACTIVE { get; set; }
        public Nullable<bool> SUNACTIVE { get; set; }
        public string COLOUR { get; set; }
        public string DEFAULT_APP_TYPE { get; set; }
    }
}
