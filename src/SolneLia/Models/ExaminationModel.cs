using System;
using System.Web;
using Microsoft.OData.Edm;

namespace SolneLia.Models
{
    /// <summary>
    /// Model for Exam current meds.
    /// </summary>
    public class ExamCurrentMedicationsModel
    {
        /// <summary>
        /// ID for the current medication
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets or sets the medication date.
        /// </summary>
        /// <value>
        /// The medication date.
        /// </value>
        public DateTime? MEDICATION_DATE { get; set; }

        // <summary>
        // Drug Name.
        // </summary>
        public string COMMON_NAME { get; set; }

        /// <summary>
        /// Brand Name.
        /// </summary>
        public string DRUG_NAME { get; set; }

        /// <summary>
        /// Gets or sets the dosage.
        /// </summary>
        /// <value>
        /// The dosage.
        /// </value>
        public string DOSAGE { get; set; }

        /// <summary>
        /// Gets or sets the frequency of dosage.
        /// </summary>
        /// <value>
        /// The frequency.
        /// </value>
        public string FREQUENCY { get; set; }

        /// <summary>
        /// Gets or sets the treatment of.
        /// </summary>
        /// <value>
        /// The treatment of.
        /// </value>
        public string TREATMENT_OF { get; set; }

        /// <summary>
        /// Gets or sets the class.
        /// </summary>
        /// <value>
        /// The class.
        /// </value>
        public string CLASS { get; set; }

        /// <summary>
        /// Gets or sets the PBS drug.
        /// </summary>
        /// <value>
        /// The PBS drug.
        /// </value>
        public bool? PBS_DRUG { get; set; }

        /// <summary>
        /// Gets or sets the RPBS drug.
        /// </summary>
        /// <value>
        /// The RPBS drug.
        /// </value>
        public bool? RPBS_DRUG { get; set; }

        /// <summary>
        /// Gets or sets the requires authority to prescribe.
        /// </summary>
        /// <value>
        /// The requires authority.
        /// </value>
        public bool? REQUIRES_AUTHORITY { get; set; }

        /// <summary>
        /// Gets or sets the repeats.
        /// </summary>
        /// <value>
        /// The repeats.
        /// </value>
        public long? REPEATS { get; set; }

        /// <summary>
        /// Gets or sets the schedule.
        /// </summary>
        /// <value>
        /// The schedule.
        /// </value>
        public long? SCHEDULE { get; set; }

        /// <summary>
        /// Gets or sets the preg class.
        /// </summary>
        /// <value>
        /// The preg class.
        /// </value>
        public string PREG_CLASS { get; set; }

        /// <summary>
        /// Gets or sets the eye.
        /// </summary>
        /// <value>
        /// The eye.
        /// </value>
        public string EYE { get; set; }

        /// <summary>
        /// Gets or sets the no brand substitution.
        /// </summary>
        /// <value>
        /// The no brand substitution.
        /// </value>
        public bool? NO_BRAND_SUBSTITUTION { get; set; }
    }

    /// <summary>
    /// Model for Exam prescribed meds.
    /// </summary>
    public class ExamPrescribedMedicationsModel
    {
        /// <summary>
        /// ID for the prescribed medication
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets or sets the medication date.
        /// </summary>
        /// <value>
        /// The medication date.
        /// </value>
        public DateTime? MEDICATION_DATE { get; set; }

        // <summary>
        // Drug Name.
        // </summary>
        public string COMMON_NAME { get; set; }

        /// <summary>
        /// Brand Name.
        /// </summary>
        public string DRUG_NAME { get; set; }

        /// <summary>
        /// Gets or sets the dosage.
        /// </summary>
        /// <value>
        /// The dosage.
        /// </value>
        public string DOSAGE { get; set; }

        /// <summary>
        /// Gets or sets the frequency of dosage.
        /// </summary>
        /// <value>
        /// The frequency.
        /// </value>
        public string FREQUENCY { get; set; }

        /// <summary>
        /// Gets or sets the treatment of.
        /// </summary>
        /// <value>
        /// The treatment of.
        /// </value>
        public string TREATMENT_OF { get; set; }

        /// <summary>
        /// Gets or sets the class.
        /// </summary>
        /// <value>
        /// The class.
        /// </value>
        public string CLASS { get; set; }

        /// <summary>
        /// Gets or sets the PBS drug.
        /// </summary>
        /// <value>
        /// The PBS drug.
        /// </value>
        public bool? PBS_DRUG { get; set; }

        /// <summary>
        /// Gets or sets the RPBS drug.
        /// </summary>
        /// <value>
        /// The RPBS drug.
        /// </value>
        public bool? RPBS_DRUG { get; set; }

        /// <summary>
        /// Gets or sets the requires authority to prescribe.
        /// </summary>
        /// <value>
        /// The requires authority.
        /// </value>
        public bool? REQUIRES_AUTHORITY { get; set; }

        /// <summary>
        /// Gets or sets the repeats.
        /// </summary>
        /// <value>
        /// The repeats.
        /// </value>
        public long? REPEATS { get; set; }

        /// <summary>
        /// Gets or sets the schedule.
        /// </summary>
        /// <value>
        /// The schedule.
        /// </value>
        public long? SCHEDULE { get; set; }

        /// <summary>
        /// Gets or sets the preg class.
        /// </summary>
        /// <value>
        /// The preg class.
        /// </value>
        public string PREG_CLASS { get; set; }

        /// <summary>
        /// Gets or sets the eye.
        /// </summary>
        /// <value>
        /// The eye.
        /// </value>
        public string EYE { get; set; }

        /// <summary>
        /// Gets or sets the authority number.
        /// </summary>
        /// <value>
        /// The authority number.
        /// </value>
        public string AUTHORITY_NUMBER { get; set; }

        /// <summary>
        /// Gets or sets the authorisation number.
        /// </summary>
        /// <value>
        /// The authorisation number.
        /// </value>
        public string AUTHORISATION_NUMBER { get; set; }

        /// <summary>
        /// Gets or sets the no brand substitution.
        /// </summary>
        /// <value>
        /// The no brand substitution.
        /// </value>
        public bool? NO_BRAND_SUBSTITUTION { get; set; }
    }

    /// <summary>
    /// Model for current exam addendum.
    /// </summary>
    public class ExamAddendumsModel
    {
        /// <summary>
        /// ID for the addendum.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Description for addendum.
        /// </summary>
        public string DESCRIPTION { get; set; }

        /// <summary>
        /// Note for addendum.
        /// </summary>
        public string NOTES { get; set; }
    }

    /// <summary>
    /// Model to get or add exam for patient in Touch.
    /// </summary>
    public class ExaminationModel
    {
        /// <summary>
        /// Key of the examination. EXAM_DATE is an Edm Date with no time part, so the time of day
        /// travels separately in EXAM_TIME.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Gets or sets the exam date.
        /// </summary>
        /// <value>
        /// The exam date.
        /// </value>
        public Date? EXAM_DATE { get; set; }

        /// <summary>
        /// Gets or sets the exam time.
        /// </summary>
        /// <value>
        /// The exam time.
        /// </value>
        public string EXAM_TIME { get; set; }

        /// <summary>
        /// Gets or sets the patient identifier.
        /// </summary>
        /// <value>
        /// The patient identifier.
        /// </value>
        public long PATIENT_ID { get; set; }

        /// <summary>
        /// Gets or sets the branch identifier.
        /// </summary>
        /// <value>
        /// The branch identifier.
        /// </value>
        public string BRANCH_IDENTIFIER { get; set; }

        /// <summary>
        /// Gets or sets the optometrist identifier.
        /// </summary>
        /// <value>
        /// The optometrist identifier.
        /// </value>
        public long OPTOMETRIST_ID { get; set; }

       
        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        public ExaminationDetails DETAILS { get; set; }
    }

    /// <summary>
    /// Model for get Exam for patient in Touch.
    /// </summary>
    public class ExaminationDetails
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ExaminationDetails"/> is completed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if completed; otherwise, <c>false</c>.
        /// </value>
        public bool? COMPLETED { get; set; }

        /// <summary>
        /// Gets or sets the advice management note.
        /// </summary>
        /// <value>
        /// The advice management note.
        /// </value>
        public string ADVICE_MANAGEMENT_NOTE { get; set; }

        /// <summary>
        /// Gets or sets the complaint note.
        /// </summary>
        /// <value>
        /// The complaint note.
        /// </value>
        public string COMPLAINT_NOTE { get; set; }

        /// <summary>
        /// Gets or sets the general health note.
        /// </summary>
        /// <value>
        /// The general health note.
        /// </value>
        public string GENERAL_HEALTH_NOTE { get; set; }

        /// <summary>
        /// Gets or sets the past ocular history note.
        /// </summary>
        /// <value>
        /// The past ocular history note.
        /// </value>
        public string PAST_OCULAR_HISTORY_NOTE { get; set; }

        /// <summary>
        /// Gets or sets the family ocular history note.
        /// </summary>
        /// <value>
        /// The family ocular history note.
        /// </value>
        public string FAMILY_OCULAR_HISTORY_NOTE { get; set; }
    }
}
