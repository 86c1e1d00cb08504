using Common.Utils;
using Common.Utils.Http;
using Microsoft.AspNet.OData;
using SolneLia.Models;
using SolneLia.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace SolneLia.Controllers
{
    /// <summary>
    /// Create and update endpoint for contact lens tint stock items. Post, Put and Patch all go
    /// through ProcessRequest, so authentication, validation, auditing and saving behave the same
    /// for every verb.
    /// </summary>
    public class ContactLensTintController : StockItemBaseODataController
    {
        public async Task<IHttpActionResult> Post(ContactLensTintModel model)
        {
            // Post always passes key 0. SaveChangesAsync treats key 0 as an insert, logging "Item
            // created" and an "Added" stock transaction.
            return await ProcessRequest(0, null, model, HttpMethodType.Post).ConfigureAwait(false);
        }

        public async Task<IHttpActionResult> Put([FromODataUri] long key, Delta<ContactLensTintModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Put).ConfigureAwait(false);
        }

        [AcceptVerbs("PATCH", "MERGE")]
        public async Task<IHttpActionResult> Patch([FromODataUri] long key, Delta<ContactLensTintModel> delta)
        {
            return await ProcessRequest(key, delta, null, HttpMethodType.Patch).ConfigureAwait(false);
        }

        /// <summary>
        /// Only one of model and delta is supplied: model for Post, delta for Put and Patch. The
        /// user is authenticated before any database read, so an unauthorised request never reaches
        /// the lookup or the lock check.
        /// </summary>
        private async Task<IHttpActionResult> ProcessRequest(long key, Delta<ContactLensTintModel> delta, ContactLensTintModel model, HttpMethodType method)
        {
            //Get the security action code for the method type.
            AuthenticateUser("019", method);

            // This new entity is only used for Post. Put and Patch replace it with the tracked row
            // loaded by key.
            CONTACTLENS_TINT tint = new CONTACTLENS_TINT();
            switch (method)
            {
                case HttpMethodType.Post:
                    //Check the model for nulls.
                    if (RequestIsInvalid(model))
                    {
                        //Generate the error message and set the return http status code if the post model is invalid.
                        throw this.ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    //Check the referential integrity of the post model.
                    if (!ModelIsValid(model, null, method))
                    {
                        //Generate the error message and set the return http status code if the post model is invalid.
                        throw this.ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    //Transfer the values from the post model to the object we going to save.
                    Transfer(model, tint, method);

                    //Add the new object to the database context.
                    db.CONTACTLENS_TINT.Add(tint);
                    // Nothing is saved here. Post falls through to SaveChangesAsync with key 0.
                    break;

                // Put and Patch share the load, lock check, validation and transfer. They differ
                // only in how the delta is applied: Delta.Put resets properties absent from the
                // request, while Delta.Patch changes only the properties the request sent.
                case HttpMethodType.Put:
                case HttpMethodType.Patch:
                    //Check the delta for nulls.
                    if (RequestIsInvalid(delta))
                    {
                        //Generate the error message and set the return http status code if the patch model is invalid.
                        throw this.ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    //Load the associated items for the records we are going to update.
                    db.Configuration.LazyLoadingEnabled = true;

                    //Get the existing object and check it actually contains the entity.
                    tint = await db.CONTACTLENS_TINT.FindAsync(key).ConfigureAwait(false);
                    // A missing key is returned as NotFound rather than thrown, and this happens
                    // before the lock check. An absent record is therefore never reported as
                    // locked.
                    if (tint == null)
                    {
                        //Generate the error message and set the return http status code if the object isn't in the database.
                        return NotFound();
                    }

                    //IF the record has been locked by another user it throws an exception and rolls back the transaction so we can render the item.
                    await CheckRecordIsLockedAsync("CONTACTLENS_TINT", key).ConfigureAwait(false);

                    //Transform the database object into the same typed object as the delta so we can apply the patch to the model.
                    model = Transform(tint);

                    //Check if the method is a Patch or Put so we can run the correct routine.
                    if (method == HttpMethodType.Put)
                    {
                        //Apply the changes in the Put delta to our database model
                        delta.Put(model);
                    }
                    else
                    {
                        //Apply the changes in the Patch delta to our database model
                        delta.Patch(model);
                    }

                    //Check the model for null fields only and additionally check the referential integrity of the record.
                    if (!ModelIsValid(model, delta?.GetChangedPropertyNames(), method))
                    {
                        //Generate the error message and set the return http status code if the patch model is invalid.
                        throw this.ODataErrorException(HttpStatusCode.BadRequest, error.Code, error.Message);
                    }

                    //Remove unnecessary fields and add necessary ones.
                    Transfer(model, tint, method);
                    // At this point the tracked entity holds every change. The change descriptions
                    // in SaveChangesAsync are read from this tracked state.
                    break;
            }

            //Save the record and transform it to DTO for viewing.
            return await SaveChangesAsync(key, tint, method).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false on the first failed check and runs no further checks. The caller then
        /// throws a BadRequest built from `error`. On Post changedPropertyNames is null; on Put and
        /// Patch it lists the properties the delta touched, and it is passed through to the
        /// helpers.
        /// </summary>
        private bool ModelIsValid(ContactLensTintModel model, IEnumerable<string> changedPropertyNames, HttpMethodType method)
        {
            //Check if the model being checked is for an insert.
            if (method == HttpMethodType.Post)
            {
                //Make sure the we validate the right key.
                model.BARCODE = model.BARCODE?.Trim().ToUpper();

                //Check the model has a non-null create field (method = HttpMethodType.Post The barcode field must be null when POSTING) for the insert.
                if (BarcodeIsInvalid(model.BARCODE, changedPropertyNames))
                {
                    // The barcode is trimmed and upper-cased in place before this check, so
                    // Transfer stores the normalised form. For example " ab12 " is validated and
                    // saved as "AB12".
                    return false;
                }
            }
            //Perform referential integrity checks only when there is state change for the navigation property (branch info), else skip it.
            else if (model.BRANCH_INFO != null && !String.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
            {
                //Check the branch exists.
                if (ValueIsNotFound("BRANCH_INFO.BRANCH_IDENTIFIER", db.BRANCHes.Any(b => b.IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)), null))
                {
                    // The branch is only checked when an update names a specific branch. This
                    // check passes null instead of changedPropertyNames. On Post the branch
                    // identifier is never checked, because Transfer applies Post branch values to
                    // every branch row.
                    return false;
                }
            }

            //Check the model does not have any null fields.
            if (ValueIsMissing("DESCRIPTION", model.DESCRIPTION, changedPropertyNames))
            {
                // Missing-value checks run before the existence lookup for the same field. A null
                // identifier is therefore reported as missing, not as not found.
                return false;
            }

            //Check the model does not have any null fields.
            if (ValueIsMissing("CATEGORY_IDENTIFIER", model.CATEGORY_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            //Check if the category exists.
            if (ValueIsNotFound("CATEGORY_IDENTIFIER", db.ITEMCATEGORies.Any(b => b.IDENTIFIER.Equals(model.CATEGORY_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            //Check the model does not have any null fields.
            if (ValueIsMissing("SUPPLIER_IDENTIFIER", model.SUPPLIER_IDENTIFIER, changedPropertyNames))
            {
                return false;
            }

            //Check if the supplier exists.
            if (ValueIsNotFound("SUPPLIER_IDENTIFIER", db.SUPPLIERs.Any(b => b.IDENTIFIER.Equals(model.SUPPLIER_IDENTIFIER)), changedPropertyNames))
            {
                return false;
            }

            //If we reach here the model is valid.
            return true;
        }

        /// <summary>
        /// Builds a model from the stored row so the delta is applied on top of current values. A
        /// null IS_GST becomes false. BRANCH_INFO is left unset, so after Put or Patch it holds
        /// only what the delta supplied.
        /// </summary>
        private static ContactLensTintModel Transform(CONTACTLENS_TINT tint)
        {
            //Initialise the new object.
            return new ContactLensTintModel
            {
                ACCOUNT_DESCRIPTION = tint.ACCOUNT_DESCRIPTION,
                DESCRIPTION = tint.DESCRIPTION,
                BARCODE = tint.BARCODE,
                CATEGORY_IDENTIFIER = tint.CATEGORY_IDENTIFIER,
                CIBA_CODE = tint.CIBA_CODE,
                IS_GST = tint.IS_GST.GetValueOrDefault(),
                MULTI_HEALTH_FUND = tint.MULTI_HEALTH_FUND,
                NOTES = tint.NOTES,
                NPO_MEMBER_DISCOUNT = tint.NPO_MEMBER_DISCOUNT,
                SINGLE_HEALTH_FUND = tint.SINGLE_HEALTH_FUND,
                SUPPLIER_IDENTIFIER = tint.SUPPLIER_IDENTIFIER,
                SUPPLIER_STOCK_CODE = tint.SUPPLIER_STOCK_CODE
            };
        }

        /// <summary>
        /// Copies model values onto the entity. The barcode and stock type are written only on
        /// Post, so a barcode sent with Put or Patch never reaches the entity. Every other item
        /// field is always overwritten from the model. If the item has no branch rows yet, one row
        /// is added for each branch in the database before branch values are applied.
        /// </summary>
        private void Transfer(ContactLensTintModel model, CONTACTLENS_TINT tint, HttpMethodType method)
        {
            //Initialise the audit fields or preserve.
            if (method.Equals(HttpMethodType.Post))
            {
                //Initialise the audit fields.
                tint.DATE_ADDED = GetLanlazoAddEditDate();
                // The edit fields are cleared on insert, so a new item shows no edit history.
                tint.USER_ADDED = Username;
                tint.USER_EDITED = null;
                tint.DATE_EDITED = null;

                //Add the barcode.
                tint.BARCODE = model.BARCODE;

                //This stock type needs to be explicitly initialised.
                tint.STOCK_TYPE = (int)Common.ReferenceData.StockType.ContactLenseTint;
            }
            else
            {
                //Preserve the audit fields.
                tint.DATE_EDITED = GetLanlazoAddEditDate();
                // DATE_ADDED and USER_ADDED are not touched on update, which keeps the original
                // creation audit.
                tint.USER_EDITED = Username;
            }

            //Update the item with property changes.
            tint.ACCOUNT_DESCRIPTION = model.ACCOUNT_DESCRIPTION;
            tint.DESCRIPTION = model.DESCRIPTION;
            tint.CATEGORY_IDENTIFIER = model.CATEGORY_IDENTIFIER;
            tint.CIBA_CODE = model.CIBA_CODE;
            tint.IS_GST = model.IS_GST;
            tint.MULTI_HEALTH_FUND = model.MULTI_HEALTH_FUND;
            tint.NOTES = model.NOTES;
            tint.NPO_MEMBER_DISCOUNT = model.NPO_MEMBER_DISCOUNT;
            tint.SINGLE_HEALTH_FUND = model.SINGLE_HEALTH_FUND;
            tint.SUPPLIER_IDENTIFIER = model.SUPPLIER_IDENTIFIER;
            tint.SUPPLIER_STOCK_CODE = model.SUPPLIER_STOCK_CODE;

            //Check if there are no existing branch specific properties.
            if (!tint.CONTACTLENS_TINT_BRANCH.Any())
            {
                //Initialise a child row for each branch in the database.
                foreach (var branch in db.BRANCHes)
                {
                    //Initialise the new record exlicitly.
                    tint.CONTACTLENS_TINT_BRANCH.Add(new CONTACTLENS_TINT_BRANCH
                    {
                        BRANCH_IDENTIFIER = branch.IDENTIFIER
                    });
                }
            }

            //Check there are existing branch specific properties for the item.
            if (model.BRANCH_INFO != null)
            {
                //Initialise a blank collection so we only update the currently selected branch only.
                var branches = new List<CONTACTLENS_TINT_BRANCH>();

                //Check if the request is for an insert or whether an individual branch is selected.
                if (method.Equals(HttpMethodType.Post) || String.IsNullOrWhiteSpace(model.BRANCH_INFO.BRANCH_IDENTIFIER))
                {
                    //Initialise the entire group of branches of branches for transfer.
                    branches = tint.CONTACTLENS_TINT_BRANCH.ToList();
                }
                else
                {
                    //Initialise just the currently selected branch for transfer.
                    branches = new List<CONTACTLENS_TINT_BRANCH> { tint.CONTACTLENS_TINT_BRANCH.First(cb => cb.BRANCH_IDENTIFIER.Equals(model.BRANCH_INFO.BRANCH_IDENTIFIER)) };
                }

                //Iterate through all the branch specific models for insert or update.
                foreach (CONTACTLENS_TINT_BRANCH branch in branches)
                {
                    //Preserve the audit fields if not a new record.
                    if (method.Equals(HttpMethodType.Post))
                    {
                        // Branch audit dates are built from the server's local clock, formatted
                        // with milliseconds. They do not use GetLanlazoAddEditDate, which sets the
                        // item-level dates.
                        branch.DATE_ADDED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        branch.USER_ADDED = Username;
                    }
                    else
                    {
                        // On Put and Patch only the edit fields of the branch rows being updated
                        // are stamped.
                        branch.DATE_EDITED = Formats.FormatDate(DateTime.Now, Formats.DateWithMilliseconds);
                        branch.USER_EDITED = Username;
                    }

                    //Check if we are perfoming a patch operation.
                    if (method.Equals(HttpMethodType.Patch))
                    {
                        //Check the costinc field for nulls.
                        if (model.BRANCH_INFO.COSTINC != null)
                        {
                            // For Patch, only branch values that were supplied overwrite the
                            // stored value. An omitted price keeps its old value, and a null can
                            // never clear one. The casts cannot fail because each value is checked
                            // for null first.
                            branch.COSTINC = FormatItemValue((decimal)model.BRANCH_INFO.COSTINC);
                        }

                        //Check the costex field for nulls.
                        if (model.BRANCH_INFO.COSTEX != null)
                        {
                            branch.COSTEX = FormatItemValue((decimal)model.BRANCH_INFO.COSTEX);
                        }

                        //Check the sellinc field for nulls.
                        if (model.BRANCH_INFO.SELLINC != null)
                        {
                            branch.SELLINC = FormatItemValue((decimal)model.BRANCH_INFO.SELLINC);
                        }

                        //Check the sellinc field for nulls.
                        if (model.BRANCH_INFO.MEMBER_SELLINC != null)
                        {
                            branch.MEMBER_SELLINC = FormatItemValue((decimal)model.BRANCH_INFO.MEMBER_SELLINC);
                        }

                        //Check the inactive field for nulls.
                        if (model.BRANCH_INFO.INACTIVE != null)
                        {
                            branch.INACTIVE = model.BRANCH_INFO.INACTIVE;
                        }

                        //Check the favourite field for nulls.
                        if (model.BRANCH_INFO.FAVOURITE != null)
                        {
                            branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE;
                        }
                    }
                    else
                    {
                        //Update the item with property changes.
                        branch.COSTINC = FormatItemValue(model.BRANCH_INFO.COSTINC.GetValueOrDefault());
                        // For Post and Put, an omitted branch value becomes zero or false. For
                        // example, a Put that sends only SELLINC sets COSTINC, COSTEX and
                        // MEMBER_SELLINC from 0, and sets INACTIVE and FAVOURITE to false.
                        branch.COSTEX = FormatItemValue(model.BRANCH_INFO.COSTEX.GetValueOrDefault());
                        branch.SELLINC = FormatItemValue(model.BRANCH_INFO.SELLINC.GetValueOrDefault());
                        branch.MEMBER_SELLINC = FormatItemValue(model.BRANCH_INFO.MEMBER_SELLINC.GetValueOrDefault());
                        branch.INACTIVE = model.BRANCH_INFO.INACTIVE.GetValueOrDefault();
                        branch.FAVOURITE = model.BRANCH_INFO.FAVOURITE.GetValueOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Used after a concurrency failure to tell a deleted record apart from a conflicting edit.
        /// </summary>
        private bool ContactLensTintExists(long key)
        {
            //Return whether the item exists in the database.
            return db.CONTACTLENS_TINT.Any(e => e.ID == key);
        }

        /// <summary>
        /// Saves the item and its stock transaction in one database transaction. Both rows commit
        /// together or neither does. Errors are not rethrown: `error` is set and the result comes
        /// from GetActionResult.
        /// </summary>
        private async Task<IHttpActionResult> SaveChangesAsync(long key, CONTACTLENS_TINT record, HttpMethodType method)
        {
            // Change descriptions are built before the first save. Once EF accepts the changes,
            // the original and current values no longer differ.
            var transactionDescriptions = new List<TransactionDescription>();
            using (var dbTransaction = db.Database.BeginTransaction())
            {
                // The first save assigns record.ID on insert, so the stock transaction that
                // follows can reference it. The second save writes that stock transaction. When
                // NotFound is returned from the concurrency handler, the using block disposes the
                // uncommitted transaction, which rolls it back.
                try
                {
                    //Check if the request is for an insert or update.
                    if (key.Equals(0))
                    {
                        //We need the changes on the audit tables, set to added.
                        transactionDescriptions.Add(new TransactionDescription { Description = "Item created" });
                    }
                    else
                    {
                        //Itterate through the property changes.
                        foreach (var change in GetPropertyChanges())
                        {
                            //Get the application property name.
                            var transaction = GetPropertyApplicationNames(change);

                            //Add the transaction to the transaction description list.
                            transactionDescriptions.Add(new TransactionDescription
                            {
                                Description = TransactionAction.Updated(new Tuple<string, string, string>(transaction.ItemName, transaction.OriginalValue, transaction.CurrentValue)),
                                BranchIdentifier = transaction.BranchIdentifier
                            });
                        }
                    }

                    //Update the database,
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    //Create the description generator and STOCK_TRANSACTION records.
                    AddStockTransactionsAsync(new List<StockItemTransaction>
                    {
                        new StockItemTransaction
                        {
                            UserAdded = Username,
                            TransactionType = key.Equals(0) ? "Added" : "Modified",
                            StockType = Common.ReferenceData.StockType.ContactLenseTint,
                            StockId = record.ID,
                            Barcode = record.BARCODE,
                            Changes = transactionDescriptions.Distinct().ToList()
                        }
                    });

                    //Commit the current status of the database.
                    await db.SaveChangesAsync().ConfigureAwait(false);

                    //Commit the transaction status.
                    dbTransaction.Commit();
                }
                catch (DbUpdateConcurrencyException Ex)
                {
                    //Check the id with the delta exists.
                    if (!ContactLensTintExists(key))
                    {
                        //Generate the error message and set the return http status code if the record cannot be found.
                        return NotFound();
                    }
                    else
                    {
                        //Generate the error message for the failed save.
                        error = ErrorGeneratorLocal.AppendDbSaveException(Ex);
                    }

                    //Discard changes to the database for failed transaction.
                    dbTransaction.Rollback();
                }
                catch (DbEntityValidationException Ex)
                {
                    //Generate the error message and set the return http status code if there is a db validation error.
                    error = ErrorGeneratorLocal.AppendDbValidationException(Ex);

                    //Discard changes to the database for failed transaction.
                    dbTransaction.Rollback();
                }
                catch (Exception Ex)
                {
                    // Any other failure is reported as a save failure and rolled back. The method
                    // then still returns through GetActionResult.
                    error = ErrorGeneratorLocal.AppendDbSaveException(Ex);

                    //Discard changes to the database for failed transaction.
                    dbTransaction.Rollback();
                }
            }

            //Check if we have a valid model and show the results if we do.
            return GetActionResult(record.ID, method);
        }

        // Clean property names so they make sense to clients.
        private static PropertyChange GetPropertyApplicationNames(PropertyChange propertyChange)
        {
            //Initialise property names and format if required fields.
            string itemName;
            var originalValue = propertyChange.OriginalValue;
            var currentValue = propertyChange.CurrentValue;
            // Maps column names to the labels shown in change history. An unmatched name is shown
            // as the raw column name.
            switch (propertyChange.ItemName)
            {
                case "ACCOUNT_DESCRIPTION":
                    itemName = "Invoice Description";
                    break;
                case "CATEGORY_IDENTIFIER":
                    itemName = "Category";
                    break;
                case "CIBA_CODE":
                    itemName = "Ciba Stock Code";
                    break;
                case "DESCRIPTION":
                    itemName = "Description";
                    break;
                case "IS_GST":
                    itemName = "Taxable";
                    break;
                case "MULTI_HEALTH_FUND":
                    itemName = "Health Fund Number (Multiple)";
                    break;
                case "NOTES":
                    itemName = "Notes";
                    break;
                case "NPO_MEMBER_DISCOUNT":
                    itemName = "Member Discount";
                    break;
                case "SINGLE_HEALTH_FUND":
                    itemName = "Health Fund Number (Single)";
                    break;
                case "SUPPLIER_IDENTIFIER":
                    itemName = "Supplier";
                    break;
                case "SUPPLIER_STOCK_CODE":
                    itemName = "Supplier Stock Code";
                    break;
                // Money columns get a "$" prefix and two decimal places. A blank value stays
                // blank, so a change from no value shows an empty original.
                case "COSTINC":
                    itemName = "Cost (Inc-Tax)";
                    if (!String.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!String.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "COSTEX":
                    itemName = "Cost (Ex-Tax)";
                    if (!String.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!String.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "SELLINC":
                    itemName = "Sell (Inc-Tax)";
                    if (!String.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!String.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "MEMBER_SELLINC":
                    itemName = "Member Sell (Inc-Tax)";
                    if (!String.IsNullOrWhiteSpace(originalValue))
                    {
                        originalValue = "$" + Formats.FormatDecimalString(originalValue, 2);
                    }
                    if (!String.IsNullOrWhiteSpace(currentValue))
                    {
                        currentValue = "$" + Formats.FormatDecimalString(currentValue, 2);
                    }
                    break;
                case "FAVOURITE":
                    itemName = "Favourite";
                    break;
                case "INACTIVE":
                    itemName = "Inactive";
                    break;
                default:
                    itemName = propertyChange.ItemName;
                    break;
            }

            //Return the new property change with updated names.
            return new PropertyChange
            {
                ItemName = itemName,
                OriginalValue = originalValue,
                CurrentValue = currentValue,
                BranchIdentifier = propertyChange.BranchIdentifier
            };
        }
    }
}
