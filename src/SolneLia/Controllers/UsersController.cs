/*
 * Publishes user records over OData for reading only. Each USERS row is projected into a
 * UsersModel once the caller has been authenticated. The keyed action narrows the same query to
 * one user ID, and OData query options are applied on top of the projection.
 */
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using Newtonsoft.Json.Linq;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class UsersController : BaseODataController
    {
        [EnableQuery(MaxExpansionDepth = 5)]
        public IQueryable<UsersModel> GetUsers()
        {
            AuthenticateUser("055", HttpMethodType.Get);
            // Null INACTIVE, ROAMING_USER and USEAPPBOOK values all read as false, and USER_TYPE
            // is cast to int for the model.
            return db.USERS.Select(u => new UsersModel
            {
                ID = u.ID,
                IDENTIFIER = u.IDENTIFIER,
                DATE_ADDED = u.DATE_ADDED,
                DATE_EDITED = u.DATE_EDITED,
                EMAIL_ADDRESS = u.EMAILADDRESS,
                EXTERNAL_USER_ID = u.EXTERNAL_USER_ID,
                GIVEN_NAME = u.GIVEN_NAME,
                INACTIVE = u.INACTIVE ?? false,
                IS_ADMINISTRATOR = u.IS_ADMINISTRATOR,
                IS_ROAMING_USER = u.ROAMING_USER ?? false,
                SURNAME = u.SURNAME,
                USE_APPBOOK = u.USEAPPBOOK ?? false,
                USERNAME = u.USERNAME,
                USER_ADDED = u.USER_ADDED,
                USER_EDITED = u.USER_EDITED,
                USER_TYPE = (int)u.USER_TYPE
            });
        }

        [EnableQuery(MaxExpansionDepth = 5)]
        public SingleResult<UsersModel> Get([FromODataUri] long key)
        {
            // Goes through GetUsers, so the authentication step and field mapping are the same as
            // for the list.
            return SingleResult.Create(GetUsers().Where(e => e.ID.Equals(key)));
        }
    }
}
