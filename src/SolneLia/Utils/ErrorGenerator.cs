using Common.ErrorHandling;
using System.Data.Entity.Core;
using System.Data.Entity.Validation;
using System.Text;
using System;

namespace SolneLia.Utils
{
    /// <summary>
    /// Builds ErrorMessageLocal values with fixed codes: 860–864 for search problems, and 400 or
    /// 500 for database failures.
    /// </summary>
    public static class ErrorGeneratorLocal
    {
        public static ErrorMessageLocal MissingSearchParameter()
        {
            return new ErrorMessageLocal { Code = "860", Message = "Missing or invalid search parameter!" };
        }

        public static ErrorMessageLocal MissingAndOrConstruct()
        {
            return new ErrorMessageLocal { Code = "861", Message = "Missing And/Or construct!" };
        }

        public static ErrorMessageLocal InvalidPredicate()
        {
            return new ErrorMessageLocal { Code = "862", Message = "Invalid predicate!" };
        }

        public static ErrorMessageLocal MissingPropertyName()
        {
            return new ErrorMessageLocal { Code = "863", Message = "Missing property name!" };
        }

        public static ErrorMessageLocal InvalidProperty(string type, string propertyName)
        {
            // A null type or propertyName is concatenated as empty text.
            return new ErrorMessageLocal { Code = "864", Message = "Invalid "+ type + " property " + propertyName + "!" };
        }

        public static ErrorMessageLocal GetErrorFromBase(ErrorMessage error)
        {
            // Only Code and Message are copied across from the base error.
            return new ErrorMessageLocal { Code = error.Code, Message = error.Message };
        }

        public static ErrorMessageLocal AppendDbSaveException(Exception ex)
        {
            var error = new StringBuilder("Failed to Save Changes into Lanlazo: " + ex.Message);

            // Only two levels of InnerException are read, and anything deeper is dropped. Example:
            // messages A, B, C give "Failed to Save Changes into Lanlazo: A; B; C".
            if (ex.InnerException != null)
            {
                error.Append("; " + ex.InnerException.Message);
                if (ex.InnerException.InnerException != null)
                {
                    error.Append("; " + ex.InnerException.InnerException.Message);
                }
            }
            return new ErrorMessageLocal { Code = "500", Message = error.ToString() };
        }

        public static ErrorMessageLocal AppendDbValidationException(DbEntityValidationException ex)
        {
            var error = new StringBuilder();
            
            foreach (var eve in ex.EntityValidationErrors)
            {
                
                foreach (var ve in eve.ValidationErrors)
                {
                    // Entries are appended with no separator, so several errors run together. If
                    // there are no errors, the message is empty.
                    error.Append(string.Format("Validation Error for [{0}]: {1}", ve.PropertyName,
                        ve.ErrorMessage));
                }
            }

            return new ErrorMessageLocal { Code = "400", Message = error.ToString() };
        }
    }
}
