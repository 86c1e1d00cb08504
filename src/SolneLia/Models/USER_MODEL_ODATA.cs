/*
 * Two flat user shapes with non-nullable flags and an int USER_TYPE. UsersModel adds the audit
 * columns and omits PASSWORD, while UserModel carries PASSWORD and drops the audit columns.
 */
using Microsoft.AspNet.OData.Builder;
using System;

namespace SolneLia.Models
{
    public class UsersModel
    {
        public long ID { get; set; }
        public Nullable<System.DateTime> DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public Nullable<System.DateTime> DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string IDENTIFIER { get; set; }
        public string GIVEN_NAME { get; set; }
        public string SURNAME { get; set; }
        /// <summary>
        /// Plain bool, so a null USER.INACTIVE must be turned into a value before it is assigned
        /// here.
        /// </summary>
        public bool INACTIVE { get; set; }
        public int USER_TYPE { get; set; }
        public bool IS_ADMINISTRATOR { get; set; }
        public string USERNAME { get; set; }
        /// <summary>
        /// Named EMAIL_ADDRESS here but EMAILADDRESS on USER, just as USE_APPBOOK and
        /// IS_ROAMING_USER differ from USEAPPBOOK and ROAMING_USER, so a copy that matches names
        /// misses these fields.
        /// </summary>
        public string EMAIL_ADDRESS { get; set; }
        public bool USE_APPBOOK { get; set; }
        public bool IS_ROAMING_USER { get; set; }
        public string EXTERNAL_USER_ID { get; set; }

    }
    public class UserModel
    {
        public long ID { get; set; }
        public string IDENTIFIER { get; set; }
        public string GIVEN_NAME { get; set; }
        public string SURNAME { get; set; }
        public bool INACTIVE { get; set; }
        public int USER_TYPE { get; set; }
        public bool IS_ADMINISTRATOR { get; set; }
        public string USERNAME { get; set; }
        public string PASSWORD { get; set; }
        public string EMAIL_ADDRESS { get; set; }
        public bool USE_APPBOOK { get; set; }
        public bool IS_ROAMING_USER { get; set; }
        public string EXTERNAL_USER_ID { get; set; }
    }

}
