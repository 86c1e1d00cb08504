/*
 * Maps USERS rows with USER_TYPE 1, in ID order, to OptometristsModel objects, each carrying three
 * nested collections of scheduling data from other tables. Weekly appointment setups and dated
 * adjustments are matched to the user by USERS.IDENTIFIER. Appointment-type durations are matched
 * by USERS.ID. Nullable flags and durations collapse to false and 0, so the models carry no null
 * for them.
 */
using SolneLia.Models;
using System.Linq;

namespace SolneLia.Controllers
{
    public partial class OptometristsController
    {
        /// <summary>
        /// Optometrists are the USERS with USER_TYPE 1 (dispensers are USER_TYPE 2).
        /// Does not authenticate: its callers, GetOptometrists() and ExaminationsController.GetOptometrist(),
        /// authenticate with "011" before calling it.
        /// </summary>
        internal IQueryable<OptometristsModel> GetOptometristsData()
        {
            // Nothing reaches the database here. The nested collections are subqueries inside the
            // same deferred query and are fetched only when the caller enumerates the result. That
            // is why a caller's access check, made before it calls this method, comes before any
            // data is read. A null USER_TYPE fails the filter, so such users are left out.
            return from u in db.USERS
                   where u.USER_TYPE == 1
                   orderby u.ID
                   select new OptometristsModel
                   {
                       // Each nested list is ordered by its own row ID, so a user's setups,
                       // adjustments and durations come back in a stable order regardless of
                       // branch. DEFAULT_DURATION falls back to 0 and each day's ACTIVE flag to
                       // false when the column is null. A null APPOINTMENT_TYPEID becomes 0 before
                       // the cast to int. A user with no matching rows gets empty collections.
                       ID = u.ID,
                       DATE_ADDED = u.DATE_ADDED,
                       DATE_EDITED = u.DATE_EDITED,
                       IDENTIFIER = u.IDENTIFIER,
                       BRANCH_IDENTIFIER = u.BRANCH_IDENTIFIER,
                       GIVEN_NAME = u.GIVEN_NAME,
                       SURNAME = u.SURNAME,
                       INACTIVE = u.INACTIVE ?? false,
                       IS_ADMINISTRATOR = u.IS_ADMINISTRATOR,
                       USE_APPBOOK = u.USEAPPBOOK ?? false,
                       PROVIDER_NO = u.PROVIDERNO,
                       IS_ROAMING_USER = u.ROAMING_USER ?? false,
                       APP_SETUPS = db.USER_APPSETUP
                           .Where(uas => uas.USER_IDENTIFIER == u.IDENTIFIER)
                           .OrderBy(uas => uas.ID)
                           .Select(uas => new OptometristAppSetupsModel
                           {
                               ID = uas.ID,
                               DATE_ADDED = uas.DATE_ADDED,
                               DATE_EDITED = uas.DATE_EDITED,
                               BRANCH_IDENTIFIER = uas.BRANCH_IDENTIFIER,
                               DEFAULT_DURATION = uas.DEFAULT_DURATION ?? 0,
                               DEFAULT_APP_TYPE = uas.DEFAULT_APP_TYPE,
                               MONSTART = uas.MONSTART,
                               MONFIN = uas.MONFIN,
                               MONACTIVE = uas.MONACTIVE ?? false,
                               TUESTART = uas.TUESTART,
                               TUEFIN = uas.TUEFIN,
                               TUEACTIVE = uas.TUEACTIVE ?? false,
                               WEDSTART = uas.WEDSTART,
                               WEDFIN = uas.WEDFIN,
                               WEDACTIVE = uas.WEDACTIVE ?? false,
                               THRSTART = uas.THRSTART,
                               THRFIN = uas.THRFIN,
                               THRACTIVE = uas.THRACTIVE ?? false,
                               FRISTART = uas.FRISTART,
                               FRIFIN = uas.FRIFIN,
                               FRIACTIVE = uas.FRIACTIVE ?? false,
                               SATSTART = uas.SATSTART,
                               SATFIN = uas.SATFIN,
                               SATACTIVE = uas.SATACTIVE ?? false,
                               SUNSTART = uas.SUNSTART,
                               SUNFIN = uas.SUNFIN,
                               SUNACTIVE = uas.SUNACTIVE ?? false
                           }),
                       APP_ADJUSTS = db.USER_APP_ADJUST
                           .Where(uaa => uaa.USER_IDENTIFIER == u.IDENTIFIER)
                           .OrderBy(uaa => uaa.ID)
                           .Select(uaa => new OptometristAppAdjustsModel
                           {
                               ID = uaa.ID,
                               DATE_ADDED = uaa.DATE_ADDED,
                               DATE_EDITED = uaa.DATE_EDITED,
                               BRANCH_IDENTIFIER = uaa.BRANCH_IDENTIFIER,
                               ADJUST_DATE = uaa.ADJUST_DATE,
                               ADJUST_START = uaa.ADJUST_START,
                               ADJUST_FINISH = uaa.ADJUST_FINISH,
                               INACTIVE = uaa.INACTIVE ?? false
                           }),
                       // USER_APPTYPE_DUR.USERID is the model's FK to USERS.ID (FK_USER_APPTYPE_DUR_USER)
                       APP_TYPE_DURATIONS = db.USER_APPTYPE_DUR
                           .Where(uad => uad.USERID == u.ID)
                           .OrderBy(uad => uad.ID)
                           .Select(uad => new OptometristAppTypeDursModel
                           {
                               ID = uad.ID,
                               DEFAULT_DURATION = uad.DEFAULT_DURATION ?? 0,
                               BRANCH_IDENTIFIER = uad.BRANCH_IDENTIFIER,
                               APPOINTMENT_TYPE_ID = (int)(uad.APPOINTMENT_TYPEID ?? 0)
                           })
                   };
        }
    }
}
