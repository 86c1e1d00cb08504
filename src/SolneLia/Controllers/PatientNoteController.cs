/*
 * Creates patient notes over OData POST. Post authenticates, validates the model, copies it into a
 * new PATIENT_NOTE, adds it to the context and saves through the base controller's
 * SaveChangesAsync. Validation is a chain of checks that stops at the first failure. The
 * ResourceExists and GetRecordId overrides supply note-specific lookups to the base controller.
 */
using Common.Utils.Http;
using SolneLia.Models;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    public class PatientNoteController : BaseODataController
    {
        // POST odata/PatientNote
        public async Task<IHttpActionResult> Post(PatientNoteModel model)
        {
            AuthenticateUser("053", HttpMethodType.POST);

            if (!ModelIsValid(model))
                throw ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);

            var patientNote = new PATIENT_NOTE();
            Transfer(model, patientNote);
            db.PATIENT_NOTE.Add(patientNote);
            return await SaveChangesAsync(0L, patientNote, HttpMethodType.POST).ConfigureAwait(false);
        }

        private bool ModelIsValid(PatientNoteModel model)
        {
            if (RequestIsInvalid(model))
                return false;

            // PATIENT_ID is first checked for presence through its string form, and then it must
            // match an existing patient row.
            if (ValueIsMissing(nameof(PatientNoteModel.PATIENT_ID), model.PATIENT_ID.ToString(), null))
                return false;

            if (ValueIsNotFound(nameof(PatientNoteModel.PATIENT_ID),
                db.PATIENTs.Any(p => p.ID.Equals(model.PATIENT_ID))))
                return false;

            if (ValueIsMissing(nameof(PatientNoteModel.BRANCH_IDENTIFIER), model.BRANCH_IDENTIFIER, null))
                return false;

            if (ValueIsNotFound(nameof(PatientNoteModel.BRANCH_IDENTIFIER),
                db.BRANCHes.Any(p => p.IDENTIFIER.Equals(model.BRANCH_IDENTIFIER))))
                return false;

            if (model.NOTE_DATE != null)
            {
                // The time of day is dropped, so midnight of the note's day is compared with the
                // current moment, and the result is passed to ValueIsNotAllowed.
                if (ValueIsNotAllowed(nameof(model.NOTE_DATE),
                     new DateTime(model.NOTE_DATE.Value.Year, model.NOTE_DATE.Value.Month, model.NOTE_DATE.Value.Day) < DateTime.Now))
                    return false;
            }

            return true;
        }

        private void Transfer(PatientNoteModel model, PATIENT_NOTE patientNote)
        {
            // A missing note date defaults to today, so every stored note has a date at midnight.
            var noteDate = model.NOTE_DATE ?? new Microsoft.OData.Edm.Date(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);

            patientNote.DATE_ADDED = GetLanlazoAddEditDate();
            patientNote.USER_ADDED = Username;
            // A new note has no edit history, so the edit user and edit date start empty.
            patientNote.USER_EDITED = null;
            patientNote.DATE_EDITED = null;
            patientNote.PATIENTID = model.PATIENT_ID;
            patientNote.BRANCH_IDENTIFIER = model.BRANCH_IDENTIFIER;
            patientNote.NOTE = model.NOTE;
            patientNote.NOTE_DATE = new DateTime(noteDate.Year, noteDate.Month, noteDate.Day);
            patientNote.DESCRIPTION = model.DESCRIPTION;
        }

        internal override bool ResourceExists(long key)
        {
            return db.PATIENT_NOTE.Any(e => e.ID == key);
        }

        internal override long GetRecordId(object record)
        {
            // The record is assumed to be a PATIENT_NOTE; any other type throws
            // InvalidCastException.
            return ((PATIENT_NOTE)record).ID;
        }
    }
}
