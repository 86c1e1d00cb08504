/*
 * Shapes for patient notes: a stored row with audit fields, branch, date, description and text,
 * and a lighter one without the audit fields. In the lighter shape PATIENT_ID is not nullable.
 */
using Microsoft.OData.Edm;
using System;
using System.Web;

namespace SolneLia.Models
{
    public class PatientNotesModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public long? PATIENT_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        public DateTime? NOTE_DATE { get; set; }
        public string DESCRIPTION { get; set; }
        public string NOTE { get; set; }
    }

    public class PatientNoteModel
    {
        public long ID { get; set; }
        public long PATIENT_ID { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// NOTE_DATE uses the OData Edm Date type, a date with no time of day, unlike the DateTime?
        /// in PatientNotesModel, so copying between the two needs a conversion.
        /// </summary>
        public Date? NOTE_DATE { get; set; }
        public string DESCRIPTION { get; set; }
        public string NOTE { get; set; }
    }
}
