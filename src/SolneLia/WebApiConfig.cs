/*
 * Builds the OData v4 data model for the service and connects Web API to it. Complex types, entity
 * sets, keyed types without sets, bound actions and one function are all declared on a single
 * convention model builder. The finished model is then handed to the OData route under the
 * LanlazoTouch/OData4/ prefix. A BSON formatter and a global authentication filter from
 * SolneLia.Filters are also added, query options are switched on for the whole configuration, and
 * error details are limited to local requests. Register runs at startup through
 * GlobalConfiguration.Configure.
 */
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.OData.Edm;
using SolneLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Web.Http;

namespace SolneLia
{
    static public class WebApiConfig
    {
        /// <summary>
        /// Every type and operation must be added to the builder before GetEdmModel is called in
        /// the route mapping, because the model is built from the builder's state at that moment.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            // The convention builder reads properties, keys and links from each class by
            // reflection. An entity type with no key it can infer, such as an Id property or a
            // [Key] attribute, makes GetEdmModel throw at startup, so each class added through
            // EntitySet or EntityType needs one.
            var builder = new ODataConventionModelBuilder();
            // Complex types are keyless structured values that can be entity properties or
            // operation parameters and results, but they cannot be addressed by key. For example,
            // SentRecallsModel is the element type returned by the Sent function below.
            builder.ComplexType<SolneLia.Models.Result>();
            builder.ComplexType<SolneLia.Models.BatchResult>();
            builder.ComplexType<SolneLia.Models.ContactLensMeasure>();
            builder.ComplexType<SolneLia.Models.PatientRecallInfo>();
            builder.ComplexType<SolneLia.Models.SpectacleLensAddonInput>();
            builder.ComplexType<SolneLia.Models.StaticReferenceCode>();
            builder.ComplexType<SolneLia.Models.StaticReferenceId>();
            builder.ComplexType<SolneLia.Models.StaticReferenceContactMethod>();
            builder.ComplexType<SolneLia.Models.StaticReferencePaymentType>();
            builder.ComplexType<SolneLia.Models.StaticReferenceStockType>();
            builder.ComplexType<SolneLia.Models.ExaminationDetails>();
            builder.ComplexType<SolneLia.Models.OptometristAvailabilityModel>();
            builder.ComplexType<SolneLia.Models.AppointmentsAvailabilitiesModel>();
            builder.ComplexType<SolneLia.Models.AppointmentResult>();
            builder.ComplexType<SolneLia.Models.SentRecallsModel>();
            // Each EntitySet names a top-level collection under the route prefix, and OData
            // routing sends its requests to the controller named after the set. For example, GET
            // LanlazoTouch/OData4/Appointment goes to AppointmentController. Singular and plural
            // names are separate sets over different classes, and each needs its own controller.
            builder.EntitySet<SolneLia.Models.AppointmentModel>("Appointment");
            builder.EntitySet<SolneLia.Models.AppointmentsModel>("Appointments");
            // This action is bound to the whole Appointments collection. Clients POST to
            // Appointments/{namespace}.DispensersAvailability with a body holding a SEARCH object,
            // and the returned items belong to the Appointments set. Routing looks for a
            // DispensersAvailability method on the Appointments controller, which reads SEARCH
            // from ODataActionParameters.
            builder.EntityType<SolneLia.Models.AppointmentsModel>().Collection
                .Action("DispensersAvailability")
                .ReturnsCollectionFromEntitySet<SolneLia.Models.AppointmentsModel>("Appointments")
                .Parameter<SolneLia.Models.AppointmentsAvailabilitySearchModel>("SEARCH");
            // Same shape and SEARCH parameter type as the dispenser search, but a separate
            // operation name, so it needs its own OptometristsAvailability controller method.
            builder.EntityType<SolneLia.Models.AppointmentsModel>().Collection
                .Action("OptometristsAvailability")
                .ReturnsCollectionFromEntitySet<SolneLia.Models.AppointmentsModel>("Appointments")
                .Parameter<SolneLia.Models.AppointmentsAvailabilitySearchModel>("SEARCH");
            builder.EntitySet<SolneLia.Models.AppointmentTransactionsModel>("AppointmentTransactions");
            builder.EntitySet<SolneLia.Models.BarcodeQueueItemModel>("BarcodeQueueItem");
            builder.EntitySet<SolneLia.Models.BarcodeQueueItemsModel>("BarcodeQueueItems");
            builder.EntitySet<SolneLia.Models.BranchModel>("Branch");
            builder.EntitySet<SolneLia.Models.BranchesModel>("Branches");
            builder.EntitySet<SolneLia.Models.BusinessDetailsModel>("BusinessDetails");
            builder.EntitySet<SolneLia.Models.ConsultationItemsModel>("ConsultationItems");
            builder.EntitySet<SolneLia.Models.ContactLensModel>("ContactLens");
            builder.EntitySet<SolneLia.Models.ContactLensesModel>("ContactLenses");
            // An entity type with no set declared for it here: it has a key in the model but no
            // collection URL of its own from these registrations. The same holds for the other
            // EntityType-only lines below.
            builder.EntityType<SolneLia.Models.ContactLensBranchesModel>();
            builder.EntityType<SolneLia.Models.ContactLensMeasuresModel>();
            builder.EntitySet<SolneLia.Models.ContactLensBrandModel>("ContactLensBrand");
            builder.EntitySet<SolneLia.Models.ContactLensBrandsModel>("ContactLensBrands");
            builder.EntitySet<SolneLia.Models.ContactLensOrderModel>("ContactLensOrder");
            builder.EntitySet<SolneLia.Models.ContactLensOrdersModel>("ContactLensOrders");
            builder.EntitySet<SolneLia.Models.ContactLensRxModel>("ContactLensRx");
            builder.EntitySet<SolneLia.Models.ContactLensRxsModel>("ContactLensRxs");
            builder.EntitySet<SolneLia.Models.ContactLensTintModel>("ContactLensTint");
            builder.EntitySet<SolneLia.Models.ContactLensTintsModel>("ContactLensTints");
            builder.EntityType<SolneLia.Models.ContactLensTintBranchesModel>();
            builder.EntitySet<SolneLia.Models.DispensersModel>("Dispensers");
            builder.EntitySet<SolneLia.Models.ExaminationModel>("Examination");
            builder.EntitySet<SolneLia.Models.ExaminationsModel>("Examinations");
            builder.EntityType<SolneLia.Models.ExaminationDetailsModel>();
            builder.EntityType<SolneLia.Models.ExaminationContactLensModel>();
            builder.EntityType<SolneLia.Models.ExamCurrentMedicationsModel>();
            builder.EntityType<SolneLia.Models.ExamPrescribedMedicationsModel>();
            builder.EntityType<SolneLia.Models.ExamAddendumsModel>();
            builder.EntitySet<SolneLia.Models.FrameBrandModel>("FrameBrand");
            builder.EntitySet<SolneLia.Models.FrameBrandsModel>("FrameBrands");
            builder.EntitySet<SolneLia.Models.FrameConstructionsModel>("FrameConstructions");
            builder.EntitySet<SolneLia.Models.FrameMaterialsModel>("FrameMaterials");
            builder.EntitySet<SolneLia.Models.HealthFundsModel>("HealthFunds");
            builder.EntitySet<SolneLia.Models.InterestsModel>("Interests");
            builder.EntitySet<SolneLia.Models.InstitutionsModel>("Institutions");
            builder.EntitySet<SolneLia.Models.InstitutionReceiptModel>("InstitutionReceipt");
            builder.EntitySet<SolneLia.Models.InstitutionReceiptsModel>("InstitutionReceipts");
            builder.EntitySet<SolneLia.Models.InventoryArrivalModel>("InventoryArrival");
            builder.EntitySet<SolneLia.Models.InventoryArrivalsModel>("InventoryArrivals");
            builder.EntityType<SolneLia.Models.InventoryArrivalItemsModel>();
            builder.EntitySet<SolneLia.Models.InventoryMovementsModel>("InventoryMovements");
            builder.EntitySet<SolneLia.Models.InventoryReturnModel>("InventoryReturn");
            builder.EntitySet<SolneLia.Models.InventoryReturnsModel>("InventoryReturns");
            builder.EntityType<SolneLia.Models.InventoryReturnItemsModel>();
            builder.EntityType<SolneLia.Models.InvoiceRebatePaymentsModel>();
            builder.EntityType<SolneLia.Models.InvoiceReceiptsModel>();
            builder.EntitySet<SolneLia.Models.InventoryTransfersModel>("InventoryTransfers");
            builder.EntitySet<SolneLia.Models.InventoryWriteOffsModel>("InventoryWriteOffs");
            builder.EntitySet<SolneLia.Models.ItemCategoriesModel>("ItemCategories");
            builder.EntitySet<SolneLia.Models.OccupationsModel>("Occupations");
            builder.EntitySet<SolneLia.Models.OnlineAppointmentTypesModel>("OnlineAppointmentTypes");
            builder.EntitySet<SolneLia.Models.OptometristsModel>("Optometrists");
            builder.EntitySet<SolneLia.Models.OptometristModel>("Optometrist");
            // Unlike the collection-bound actions, AppAdjust is bound to one OptometristModel
            // entity. A request targets a key, e.g. POST Optometrist(5)/{namespace}.AppAdjust with
            // APP_ADJUST in the body, and gets back a single long. It is reached through the
            // Optometrist set, not Optometrists, which uses a different class.
            builder.EntityType<SolneLia.Models.OptometristModel>().
                Action("AppAdjust")
                .Returns<long>()
                .Parameter<SolneLia.Models.OptometristAppAdjustModel>("APP_ADJUST");
            // AppSetup follows the same single-entity pattern, with an APP_SETUP parameter and a
            // long result.
            builder.EntityType<SolneLia.Models.OptometristModel>().
                Action("AppSetup")
                .Returns<long>()
                .Parameter<SolneLia.Models.OptometristAppSetupModel>("APP_SETUP");
            builder.EntityType<SolneLia.Models.OptometristAppSetupsModel>();
            builder.EntityType<SolneLia.Models.OptometristAppAdjustsModel>();
            builder.EntityType<SolneLia.Models.OptometristAppTypeDursModel>();
            builder.EntitySet<SolneLia.Models.OrderCancelledReasonsModel>("OrderCancelledReasons");
            builder.EntitySet<SolneLia.Models.OtherItemModel>("OtherItem");
            builder.EntitySet<SolneLia.Models.OtherItemsModel>("OtherItems");
            builder.EntityType<SolneLia.Models.OtherItemBranchesModel>();
            builder.EntitySet<SolneLia.Models.PatientModel>("Patient");
            builder.EntitySet<SolneLia.Models.PatientsModel>("Patients");
            // Collection-bound like the availability actions, but its parameter is named Search
            // rather than SEARCH, so request bodies for this action use that spelling. Results are
            // members of the Patients set.
            builder.EntityType<SolneLia.Models.PatientsModel>().Collection
                .Action("SensitiveSearch")
                .ReturnsCollectionFromEntitySet<SolneLia.Models.PatientsModel>("Patients")
                .Parameter<SolneLia.Models.SensitiveSearchModel>("Search");
            builder.EntitySet<SolneLia.Models.PatientCategoriesModel>("PatientCategories");
            builder.EntitySet<SolneLia.Models.PatientCategoryLinkModel>("PatientCategoryLink");
            builder.EntitySet<SolneLia.Models.PatientCategoryLinksModel>("PatientCategoryLinks");
            builder.EntitySet<SolneLia.Models.PatientInterestModel>("PatientInterest");
            builder.EntitySet<SolneLia.Models.PatientInterestsModel>("PatientInterests");
            builder.EntitySet<SolneLia.Models.PatientInvoiceModel>("PatientInvoice");
            builder.EntitySet<SolneLia.Models.PatientInvoicesModel>("PatientInvoices");
            builder.EntityType<SolneLia.Models.PatientInvoiceItemsModel>();
            builder.EntitySet<SolneLia.Models.PatientNoteModel>("PatientNote");
            builder.EntitySet<SolneLia.Models.PatientNotesModel>("PatientNotes");
            builder.EntitySet<SolneLia.Models.PatientRecallModel>("PatientRecall");
            builder.EntitySet<SolneLia.Models.PatientRecallsModel>("PatientRecalls");
            // Sent is a function rather than an action: it is called by GET with no body, e.g. GET
            // PatientRecalls/{namespace}.Sent(). It returns SentRecallsModel complex values, not
            // entities, so the items carry no key.
            builder.EntityType<SolneLia.Models.PatientRecallsModel>().Collection.Function("Sent").
                Returns<List<SolneLia.Models.SentRecallsModel>>();
            builder.EntitySet<SolneLia.Models.PatientRecallsBatchModel>("PatientRecallsBatch");
            builder.EntitySet<SolneLia.Models.PatientReceiptsModel>("PatientReceipts");
            builder.EntityType<SolneLia.Models.PatientReceiptItemsModel>();
            builder.EntitySet<SolneLia.Models.PurchaseOrderModel>("PurchaseOrder");
            builder.EntitySet<SolneLia.Models.PurchaseOrdersModel>("PurchaseOrders");
            builder.EntityType<SolneLia.Models.PurchaseOrderItemsModel>();
            builder.EntitySet<SolneLia.Models.RecallTypesModel>("RecallTypes");
            builder.EntitySet<SolneLia.Models.ReceiptSummaryModel>("ReceiptSummary");
            builder.EntitySet<SolneLia.Models.RegionsModel>("Regions");
            builder.EntitySet<SolneLia.Models.SalesSummaryModel>("SalesSummary");
            builder.EntitySet<SolneLia.Models.SmsTransactionsModel>("SmsTransactions");
            builder.EntityType<SolneLia.Models.SmsTransactionItemsModel>();
            builder.EntitySet<SolneLia.Models.SolutionModel>("Solution");
            builder.EntitySet<SolneLia.Models.SolutionsModel>("Solutions");
            builder.EntityType<SolneLia.Models.SolutionBranchesModel>();
            builder.EntitySet<SolneLia.Models.SourcesModel>("Sources");
            builder.EntitySet<SolneLia.Models.SpectacleFrameModel>("SpectacleFrame");
            builder.EntitySet<SolneLia.Models.SpectacleFramesModel>("SpectacleFrames");
            builder.EntityType<SolneLia.Models.SpectacleFrameBranchesModel>();
            builder.EntitySet<SolneLia.Models.SpectacleLensAddonModel>("SpectacleLensAddon");
            builder.EntitySet<SolneLia.Models.SpectacleLensAddonsModel>("SpectacleLensAddons");
            builder.EntityType<SolneLia.Models.SpectacleLensAddonInputsModel>();
            builder.EntityType<SolneLia.Models.SpectacleLensAddonBranchesModel>();
            builder.EntitySet<SolneLia.Models.SpectacleLensModel>("SpectacleLens");
            builder.EntitySet<SolneLia.Models.SpectacleLensesModel>("SpectacleLenses");
            builder.EntityType<SolneLia.Models.SpectacleLensBranchesModel>();
            builder.EntitySet<SolneLia.Models.SpectacleLensAddonsDescriptionsModel>("SpectacleLensAddonsDescriptions");
            builder.EntitySet<SolneLia.Models.SpectacleLensTintModel>("SpectacleLensTint");
            builder.EntitySet<SolneLia.Models.SpectacleLensTintsModel>("SpectacleLensTints");
            builder.EntityType<SolneLia.Models.SpectacleLensTintBranchesModel>();
            builder.EntitySet<SolneLia.Models.SpectacleLensOrderModel>("SpectacleLensOrder");
            builder.EntitySet<SolneLia.Models.SpectacleLensOrdersModel>("SpectacleLensOrders");
            builder.EntityType<SolneLia.Models.SpectacleLensOrderAddonInputsModel>();
            builder.EntitySet<SolneLia.Models.SpectacleLensRxModel>("SpectacleLensRx");
            builder.EntitySet<SolneLia.Models.SpectacleLensRxsModel>("SpectacleLensRxs");
            builder.EntitySet<SolneLia.Models.StaticReferenceModel>("StaticReference");
            builder.EntitySet<SolneLia.Models.StaticReferenceCodeModel>("StaticReferenceCode");
            builder.EntitySet<SolneLia.Models.StaticReferenceIdModel>("StaticReferenceId");
            builder.EntitySet<SolneLia.Models.SunglassModel>("Sunglass");
            builder.EntitySet<SolneLia.Models.SunglassesModel>("Sunglasses");
            builder.EntityType<SolneLia.Models.SunglassesBranchesModel>();
            builder.EntitySet<SolneLia.Models.SupplierModel>("Supplier");
            builder.EntitySet<SolneLia.Models.SuppliersModel>("Suppliers");
            builder.EntitySet<SolneLia.Models.SupplierRepModel>("SupplierRep");
            builder.EntitySet<SolneLia.Models.SupplierRepsModel>("SupplierReps");
            builder.EntitySet<SolneLia.Models.UserModel>("User");
            builder.EntitySet<SolneLia.Models.UsersModel>("Users");
            builder.EntitySet<SolneLia.Models.VoucherTypesModel>("VoucherTypes");

            // Appends a BSON formatter after the default Web API formatters. The authentication
            // filter added next is global, so it runs for every Web API controller action, OData
            // controllers included.
            config.Formatters.Add(new BsonMediaTypeFormatter());

            // auth
            config.Filters.Add(new SolneLia.Filters.IdentityBasicAuthenticationAttribute());

            // Builds the EDM model once from all registrations above and serves it under this
            // prefix with the default OData routing conventions. For example,
            // LanlazoTouch/OData4/$metadata describes the model, and LanlazoTouch/OData4/Patients
            // reaches the Patients set.
            config.MapODataServiceRoute(
                routeName: "odatav4",
                routePrefix: "LanlazoTouch/OData4/",
                model: builder.GetEdmModel());

            // Adds a global query filter, so actions that return IQueryable get OData query
            // options applied without an [EnableQuery] attribute of their own.
            config.AddODataQueryFilter();

            // Enables $count, $filter, $expand, $orderby and $select for the whole configuration.
            // MaxTop(null) allows $top with no upper bound, so $top=100000 passes validation.
            config.Count().Filter().Expand().OrderBy().Select().MaxTop(null);
            // Error responses include exception details only for requests from the local machine;
            // remote callers get the error without those details.
            config.IncludeErrorDetailPolicy =
                System.Web.Http.IncludeErrorDetailPolicy.LocalOnly;
        }
    }
}
