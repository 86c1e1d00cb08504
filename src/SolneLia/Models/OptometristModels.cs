/*
 * Property-only classes with no behaviour for optometrist records and their appointment-book
 * settings. The plural-named classes add a long ID and nullable added/edited timestamps on top of
 * shared base classes. The singular ones add nothing, or only an ID, so code can choose a shape
 * with or without record identity.
 */
using System;
using System.Linq;

namespace SolneLia.Models
{
    public class OptometristsModel
    {
        public long ID { get; set; }

        public Nullable<DateTime> DATE_ADDED { get; set; }

        public Nullable<DateTime> DATE_EDITED { get; set; }

        public string IDENTIFIER { get; set; }



        public string BRANCH_IDENTIFIER { get; set; }

        public string GIVEN_NAME { get; set; }

        public string SURNAME { get; set; }

        public bool INACTIVE { get; set; }

        public bool IS_ADMINISTRATOR { get; set; }

        public bool USE_APPBOOK { get; set; }

        public string PROVIDER_NO { get; set; }

        public bool IS_ROAMING_USER { get; set; }

        /// <summary>
        /// These IQueryable members hold queries, not loaded lists. Each enumeration runs the query
        /// again against whatever provider backs it, so if that is an EF context, the context must
        /// still be open when they are read.
        /// </summary>
        public IQueryable<OptometristAppSetupsModel> APP_SETUPS { get; set; }

        public IQueryable<OptometristAppAdjustsModel> APP_ADJUSTS { get; set; }

        public IQueryable<OptometristAppTypeDursModel> APP_TYPE_DURATIONS { get; set; }

        public IQueryable<ExaminationsModel> Examinations { get; set; }
    }

    public class OptometristModel
    {
        public long ID { get; set; }
    }

    /// <summary>
    /// Inherits every setup field from OptometristAppSetup. OptometristAppSetupModel below inherits
    /// the same fields but has no ID or timestamps.
    /// </summary>
    public class OptometristAppSetupsModel : OptometristAppSetup
    {
        public long ID { get; set; }

        public Nullable<DateTime> DATE_ADDED { get; set; }

        public Nullable<DateTime> DATE_EDITED { get; set; }
    }

    public class OptometristAppSetupModel : OptometristAppSetup
    {
    }

    public class OptometristAppAdjustsModel : OptometristAppAdjust
    {
        public long ID { get; set; }

        public Nullable<DateTime> DATE_ADDED { get; set; }

        public Nullable<DateTime> DATE_EDITED { get; set; }
    }

    public class OptometristAppAdjustModel : OptometristAppAdjust
    {

    }

    public class OptometristAppTypeDursModel
    {
        public long ID { get; set; }

        public long DEFAULT_DURATION { get; set; }

        public string BRANCH_IDENTIFIER { get; set; }

        public int APPOINTMENT_TYPE_ID { get; set; }
    }

    public class OptometristAppAdjust
    {
        public string BRANCH_IDENTIFIER { get; set; }

        public Nullable<DateTime> ADJUST_DATE { get; set; }

        public string ADJUST_START { get; set; }

        public string ADJUST_FINISH { get; set; }

        public bool INACTIVE { get; set; }
    }

    /// <summary>
    /// Each weekday has a start string, a finish string and an active flag. The times are plain
    /// strings, so nothing here checks their format or that start comes before finish, and an
    /// inactive day keeps whatever times it holds.
    /// </summary>
    public class OptometristAppSetup
    {
        public string BRANCH_IDENTIFIER { get; set; }
        public long DEFAULT_DURATION { get; set; }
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
        public bool MONACTIVE { get; set; }
        public bool TUEACTIVE { get; set; }
        public bool WEDACTIVE { get; set; }
        public bool THRACTIVE { get; set; }
        public bool FRIACTIVE { get; set; }
        public bool SATACTIVE { get; set; }
        public bool SUNACTIVE { get; set; }
        public string DEFAULT_APP_TYPE { get; set; }
    }
}
