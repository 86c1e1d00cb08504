using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using System.Linq;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Provides GET services for SPECLENS_ADDON_LOOKUP (spectacle-lens add-ons descriptions) entity collection.
    /// </summary>
    public class SpectacleLensAddonsDescriptionsController : BaseODataController
    {
        /// <summary>
        /// Retrieves records of SPECLENS_ADDON_LOOKUP (spectacle-lens add-ons descriptions) from your LanlazoTouch account.
        /// </summary>
        public IQueryable<SpectacleLensAddonsDescriptionsModel> GetSpectacleLensAddonsDescriptions()
        {
            // Check permissions for Area 014-Sales/Spectacle Lenses.
            AuthenticateUser("014", HttpMethodType.Get);

            // Kept as an IQueryable so OData query options and the key filter in Get run in the
            // database. SINGLE and MULTI are exposed under their health-fund names.
            return db.SPECLENS_ADDON_LOOKUP.Select(slal => new SpectacleLensAddonsDescriptionsModel
            {
                ID = slal.ID,
                SINGLE_HEALTH_FUND = slal.SINGLE,
                MULTI_HEALTH_FUND = slal.MULTI,
                DESCRIPTION = slal.DESCRIPTION
            });
        }

        /// <summary>
        /// Retrieves one particular record of SPECLENS_ADDON_LOOKUP (spectacle-lens add-ons descriptions) from your LanlazoTouch account.
        /// </summary>
        public SingleResult<SpectacleLensAddonsDescriptionsModel> Get([FromODataUri] long key) => SingleResult.Create(GetSpectacleLensAddonsDescriptions().Where(i => i.ID.Equals(key)));
    }
}
