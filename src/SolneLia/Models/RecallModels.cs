/*
 * Shapes for patient recalls and the record of sending them. PatientRecallsModel is a scheduled
 * recall with a due date, type and a queryable SentRecalls history. SentRecallsModel repeats its
 * descriptive fields and adds when and how the recall was sent and when the run happened.
 * PatientRecallsBatchModel groups PatientRecallInfo entries, which have the same four fields as
 * PatientRecallModel, under one ID, and SentRecallsSearchModel carries an optional date range.
 */
using System;

namespace SolneLia.Models
{
    public class PatientRecallsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? DATE_DUE { get; set; }
        public long? PATIENT_ID { get; set; }
        public string RECALL_TYPE { get; set; }
        public long? SUB_RECALL_ID { get; set; }
        public string RECALL_COMMENT { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// NO_MONTHS is nullable, so a recall may carry no month count at all.
        /// </summary>
        public int? NO_MONTHS { get; set; }
        public string EMAIL_SUBJECT { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
        /// <summary>
        /// SentRecalls is a query that runs only when enumerated, and it is null unless assigned.
        /// </summary>
        public System.Linq.IQueryable<SentRecallsModel> SentRecalls { get; set; }
    }

    public class PatientRecallModel
    {
        public long ID { get; set; }
        public DateTime? DATE_SENT { get; set; }
        public string SENT_VIA { get; set; }
        public DateTime? DATE_RUN { get; set; }
    }

    /// <summary>
    /// PATIENT_RECALLS is a List rather than a query, so a batch holds its entries in memory, and
    /// the list is null until assigned.
    /// </summary>
    public class PatientRecallsBatchModel
    {
        public long ID { get; set; }
        public System.Collections.Generic.List<PatientRecallInfo> PATIENT_RECALLS { get; set; }
    }

    public class PatientRecallInfo
    {
        public long ID { get; set; }
        public DateTime? DATE_SENT { get; set; }
        public string SENT_VIA { get; set; }
        public DateTime? DATE_RUN { get; set; }
    }

    /// <summary>
    /// Both bounds are nullable, so either end of the range may be left open.
    /// </summary>
    public class SentRecallsSearchModel
    {
        public DateTime? STARTDATE { get; set; }
        public DateTime? ENDDATE { get; set; }
    }

    /// <summary>
    /// Copies the descriptive recall fields of PatientRecallsModel but has no DATE_DUE or
    /// EMAIL_SUBJECT, and adds DATE_SENT, SENT_VIA and DATE_RUN.
    /// </summary>
    public class SentRecallsModel
    {
        public long ID { get; set; }
        public DateTime? DATE_ADDED { get; set; }
        public string USER_ADDED { get; set; }
        public DateTime? DATE_EDITED { get; set; }
        public string USER_EDITED { get; set; }
        public DateTime? DATE_SENT { get; set; }
        public string SENT_VIA { get; set; }
        public DateTime? DATE_RUN { get; set; }
        public long? PATIENT_ID { get; set; }
        public string RECALL_TYPE { get; set; }
        public long? SUB_RECALL_ID { get; set; }
        public string RECALL_COMMENT { get; set; }
        public string IDENTIFIER { get; set; }
        public string DESCRIPTION { get; set; }
        public int? NO_MONTHS { get; set; }
        public string BRANCH_IDENTIFIER { get; set; }
    }
}
