/*
 * An Entity Framework 6 DbContext that exposes one DbSet per entity type, through which callers
 * query rows and, via SaveChanges, write them. The model is not built in code, because
 * OnModelCreating refuses to build it, so the mapping has to come from the model metadata named by
 * the connection string. The two constructors differ. The parameterless one reads a named
 * connection string from configuration and switches lazy loading off. The string overload passes
 * its argument straight to DbContext and leaves lazy loading at the default, so the same query can
 * populate navigation properties differently depending on which constructor built the context.
 */
namespace SolneLia.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// DbContext implements IDisposable and tracks every entity it loads, so keeping one instance
    /// alive for long keeps all of those entities in memory and in its change tracker.
    /// </summary>
    public class LanlazoTouchEntities : DbContext
    {
        /// <summary>
        /// Passes connectionString to DbContext unchanged, so it may be a full connection string or
        /// a "name=..." lookup. Lazy loading is not touched here and stays at the DbContext
        /// default, which is enabled in EF6, unlike in the parameterless constructor.
        /// </summary>
        public LanlazoTouchEntities(string connectionString)
            : base(connectionString)
        {
        }
        /// <summary>
        /// The "name=" prefix makes DbContext look up the connection string under that key in the
        /// application's configuration file and fail if no entry exists, instead of treating the
        /// text as a database name.
        /// </summary>
        public LanlazoTouchEntities()
            : base("name=LanlazoTouchEntities")
        {
            // With lazy loading off, reading a navigation property never queries the database.
            // Related rows appear only if they were loaded with Include or explicit loading, or
            // are already tracked by this context; otherwise the property stays null or empty.
            // This also stops serializers from firing queries while they walk an entity graph.
            this.Configuration.LazyLoadingEnabled = false;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // EF calls OnModelCreating only when it builds a Code First model. When the connection
            // string carries model metadata, the model comes from there and this method never
            // runs. Given a plain database connection string, EF reaches this method, and the
            // exception stops it from inferring a model from the entity classes.
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// Every DbSet is virtual with a public setter: DbContext assigns each one when
        /// constructed, and virtual lets a test double override them. Queries use the property
        /// name, which does not always match the entity type name; for example,
        /// DbSet&lt;APPOINTMENT&gt; is APPOINTMENTs and DbSet&lt;BRANCH&gt; is BRANCHes.
        /// </summary>
        public virtual DbSet<API_ACCESS> API_ACCESS { get; set; }
        public virtual DbSet<API_ACCESS_LIST> API_ACCESS_LIST { get; set; }
        public virtual DbSet<API_INFO> API_INFO { get; set; }
        public virtual DbSet<APPOINTMENT> APPOINTMENTs { get; set; }
        public virtual DbSet<APPOINTMENT_TRANSACTIONS> APPOINTMENT_TRANSACTIONS { get; set; }
        public virtual DbSet<APPOINTMENT_TYPES> APPOINTMENT_TYPES { get; set; }
        public virtual DbSet<BARCODE_QUEUE> BARCODE_QUEUE { get; set; }
        public virtual DbSet<BRANCH> BRANCHes { get; set; }
        public virtual DbSet<CANCELLED_REASONS> CANCELLED_REASONS { get; set; }
        public virtual DbSet<CONSULTATION> CONSULTATIONS { get; set; }
        public virtual DbSet<CONTACT_LENS_ORDERS> CONTACT_LENS_ORDERS { get; set; }
        public virtual DbSet<CONTACT_RX> CONTACT_RX { get; set; }
        public virtual DbSet<CONTACTLENS_TINT> CONTACTLENS_TINT { get; set; }
        public virtual DbSet<CONTACTLENS_TINT_BRANCH> CONTACTLENS_TINT_BRANCH { get; set; }
        public virtual DbSet<CONTACTLENSBRAND> CONTACTLENSBRANDS { get; set; }
        public virtual DbSet<CONTACTLENS> CONTACTLENSES { get; set; }
        public virtual DbSet<CONTACTLENSES_BRANCH> CONTACTLENSES_BRANCH { get; set; }
        public virtual DbSet<CONTACTLENSESMEASURE> CONTACTLENSESMEASUREs { get; set; }
        public virtual DbSet<DBSETTING> DBSETTINGS { get; set; }
        public virtual DbSet<DELETION_AUDIT> DELETION_AUDIT { get; set; }
        public virtual DbSet<DISCOUNT_REASONS> DISCOUNT_REASONS { get; set; }
        public virtual DbSet<EXAM_ADDENDUMS> EXAM_ADDENDUMS { get; set; }
        public virtual DbSet<EXAM_COMPLAINTS> EXAM_COMPLAINTS { get; set; }
        public virtual DbSet<EXAM_CURRENT_MEDICATIONS> EXAM_CURRENT_MEDICATIONS { get; set; }
        public virtual DbSet<EXAM_PRESCRIBED_MEDICATIONS> EXAM_PRESCRIBED_MEDICATIONS { get; set; }
        public virtual DbSet<EXAMINATION> EXAMINATIONs { get; set; }
        public virtual DbSet<EXAMINATION_CLENS> EXAMINATION_CLENS { get; set; }
        public virtual DbSet<FRAMEBRAND> FRAMEBRANDS { get; set; }
        public virtual DbSet<FRAMECONSTRUCTION> FRAMECONSTRUCTIONs { get; set; }
        public virtual DbSet<FRAMEMATERIAL> FRAMEMATERIALS { get; set; }
        public virtual DbSet<GENERAL_PRACTITIONERS> GENERAL_PRACTITIONERS { get; set; }
        public virtual DbSet<HEALTH_FUNDS> HEALTH_FUNDS { get; set; }
        public virtual DbSet<INSTITUTION_PAYMENTS> INSTITUTION_PAYMENTS { get; set; }
        public virtual DbSet<INSTITUTION> INSTITUTIONS { get; set; }
        public virtual DbSet<INTEREST> INTERESTS { get; set; }
        public virtual DbSet<INVOICE> INVOICEs { get; set; }
        public virtual DbSet<INVOICE_ITEMS> INVOICE_ITEMS { get; set; }
        public virtual DbSet<INVOICE_REBATE_PAYMENTS> INVOICE_REBATE_PAYMENTS { get; set; }
        public virtual DbSet<INVOICE_RECEIPTS> INVOICE_RECEIPTS { get; set; }
        public virtual DbSet<ITEMCATEGORY> ITEMCATEGORies { get; set; }
        public virtual DbSet<ITEM> ITEMS { get; set; }
        public virtual DbSet<ITEMS_BRANCH> ITEMS_BRANCH { get; set; }
        public virtual DbSet<MARKETING_STATUS_LOG> MARKETING_STATUS_LOG { get; set; }
        public virtual DbSet<NATIONALITy> NATIONALITIES { get; set; }
        public virtual DbSet<OCCUPATION> OCCUPATIONS { get; set; }
        public virtual DbSet<PATIENT> PATIENTs { get; set; }
        public virtual DbSet<PATIENT_CATEGORIES> PATIENT_CATEGORIES { get; set; }
        public virtual DbSet<PATIENT_CATEGORIES_LINK> PATIENT_CATEGORIES_LINK { get; set; }
        public virtual DbSet<PATIENT_INTERESTS> PATIENT_INTERESTS { get; set; }
        public virtual DbSet<PATIENT_NOTE> PATIENT_NOTE { get; set; }
        public virtual DbSet<PATIENT_RECALLS> PATIENT_RECALLS { get; set; }
        public virtual DbSet<PURCHASE_ORDER> PURCHASE_ORDER { get; set; }
        public virtual DbSet<PURCHASE_ORDER_ITEMS> PURCHASE_ORDER_ITEMS { get; set; }
        public virtual DbSet<QOH_AUDIT> QOH_AUDIT { get; set; }
        public virtual DbSet<RECALL> RECALLS { get; set; }
        public virtual DbSet<RECEIPT> RECEIPTS { get; set; }
        public virtual DbSet<RECEIPTS_ITEMS> RECEIPTS_ITEMS { get; set; }
        public virtual DbSet<REFERRER> REFERRERS { get; set; }
        public virtual DbSet<REGION> REGIONS { get; set; }
        public virtual DbSet<REPAIR> REPAIRS { get; set; }
        public virtual DbSet<SMS_ITEMS> SMS_ITEMS { get; set; }
        public virtual DbSet<SOLUTION> SOLUTIONS { get; set; }
        public virtual DbSet<SOLUTIONS_BRANCH> SOLUTIONS_BRANCH { get; set; }
        public virtual DbSet<SOURCE> SOURCES { get; set; }
        public virtual DbSet<SPECFRAME> SPECFRAMEs { get; set; }
        public virtual DbSet<SPECFRAME_BRANCH> SPECFRAME_BRANCH { get; set; }
        public virtual DbSet<SPECLENS_ADDON_LOOKUP> SPECLENS_ADDON_LOOKUP { get; set; }
        public virtual DbSet<SPECLENSADDON> SPECLENSADDONS { get; set; }
        public virtual DbSet<SPECLENS> SPECLENSES { get; set; }
        public virtual DbSet<SPECLENSES_BRANCH> SPECLENSES_BRANCH { get; set; }
        public virtual DbSet<SPECTACLE_ORDERS> SPECTACLE_ORDERS { get; set; }
        public virtual DbSet<SPECTACLE_ORDERS_ADD_ONS> SPECTACLE_ORDERS_ADD_ONS { get; set; }
        public virtual DbSet<SPECTACLE_RX> SPECTACLE_RX { get; set; }
        public virtual DbSet<SPECTACLELENS_ADDON> SPECTACLELENS_ADDON { get; set; }
        public virtual DbSet<SPECTACLELENS_ADDON_BRANCH> SPECTACLELENS_ADDON_BRANCH { get; set; }
        public virtual DbSet<SPECTACLELENS_TINT> SPECTACLELENS_TINT { get; set; }
        public virtual DbSet<SPECTACLELENS_TINT_BRANCH> SPECTACLELENS_TINT_BRANCH { get; set; }
        public virtual DbSet<STOCK_ARRIVAL> STOCK_ARRIVAL { get; set; }
        public virtual DbSet<STOCK_ARRIVAL_ITEMS> STOCK_ARRIVAL_ITEMS { get; set; }
        public virtual DbSet<STOCK_RETURN> STOCK_RETURN { get; set; }
        public virtual DbSet<STOCK_RETURN_ITEMS> STOCK_RETURN_ITEMS { get; set; }
        public virtual DbSet<STOCK_TRANSFER_ITEMS> STOCK_TRANSFER_ITEMS { get; set; }
        public virtual DbSet<STOCK_TRANSFERS> STOCK_TRANSFERS { get; set; }
        public virtual DbSet<STOCK_WRITEOFF_ITEMS> STOCK_WRITEOFF_ITEMS { get; set; }
        public virtual DbSet<STOCK_WRITEOFFS> STOCK_WRITEOFFS { get; set; }
        public virtual DbSet<SUNGLASS> SUNGLASSes { get; set; }
        public virtual DbSet<SUNGLASS_BRANCH> SUNGLASS_BRANCH { get; set; }
        public virtual DbSet<SUPPLIER> SUPPLIERs { get; set; }
        public virtual DbSet<SUPPLIER_REP> SUPPLIER_REP { get; set; }
        public virtual DbSet<SYSTEMSETTING> SYSTEMSETTINGS { get; set; }
        public virtual DbSet<USER_ACCESS_TEMPLATES> USER_ACCESS_TEMPLATES { get; set; }
        public virtual DbSet<USER_APP_ADJUST> USER_APP_ADJUST { get; set; }
        public virtual DbSet<USER_APPSETUP> USER_APPSETUP { get; set; }
        public virtual DbSet<USER_APPTYPE_DUR> USER_APPTYPE_DUR { get; set; }
        public virtual DbSet<USERACCESS> USERACCESSes { get; set; }
        public virtual DbSet<USER> USERS { get; set; }
        public virtual DbSet<VOUCHER_TYPES> VOUCHER_TYPES { get; set; }
        public virtual DbSet<SM> SMS { get; set; }
        public virtual DbSet<STOCK_TRANSACTIONS> STOCK_TRANSACTIONS { get; set; }
    }
}
