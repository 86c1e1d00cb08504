/*
 * Lists voucher types over OData, copying the ID, type, amount and expiry date from each
 * VOUCHER_TYPES row once the caller is authenticated; the keyed action filters that query by ID.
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
    public class VoucherTypesController : BaseODataController
    {
        [EnableQuery(MaxExpansionDepth = 5)]
        public IQueryable<VoucherTypesModel> GetVoucherTypes()
        {
            AuthenticateUser("046", HttpMethodType.Get);
        return db.VOUCHER_TYPES.Select(vt => new VoucherTypesModel
        {
            ID = vt.ID,
            VOUCHER_TYPE = vt.VOUCHER_TYPE,
            AMOUNT = vt.AMOUNT,
            EXPIRY_DATE = vt.EXPIRY_DATE
        });
    }

        [EnableQuery(MaxExpansionDepth = 5)]
        public SingleResult<VoucherTypesModel> Get([FromODataUri] long key)
        {
            // Calling GetVoucherTypes keeps the authentication step and field mapping in one
            // place.
            return SingleResult.Create(GetVoucherTypes().Where(i => i.ID.Equals(key)));
        }
    }
}
