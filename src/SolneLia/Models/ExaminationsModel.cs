/*
 * Holds one examination record: who added and last edited it and when, the exam's date, time,
 * notes, patient and branch, plus its details, medication and addendum collections, contact lens
 * data and the examining optometrist.
 */
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Web;

namespace SolneLia.Models
{
    public class ExaminationsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public string EXAM_DESCRIPTION { get; set; }
        public string EXAM_MANUAL_NOTE { get; set; }
        public DateTime? EXAM_DATE { get; set; }
        /// <summary>
        /// The time of day is kept as text, apart from EXAM_DATE, so the type does not enforce any
        /// format.
        /// </summary>
        public string EXAM_TIME { get; set; }
        public long? PATIENT_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }

        public ExaminationDetailsModel DETAILS { get; set; }

        /// <summary>
        /// These collections are queries rather than lists, so callers can filter them further
        /// before any items are fetched.
        /// </summary>
        public IQueryable<ExamCurrentMedicationsModel> CURRENT_MEDICATIONS { get; set; }

        public IQueryable<ExamPrescribedMedicationsModel> PRESCRIBED_MEDICATIONS { get; set; }
        
        public IQueryable<ExamAddendumsModel> ADDENDUMS { get; set; }

        [ForeignKey("OptometristModel")]
        public long? OPTOMETRIST_ID { get; set; }

        public ExaminationContactLensModel ExaminationContactLens { get; set; }

        public virtual OptometristsModel Optometrist { get; set; }
    }
}
