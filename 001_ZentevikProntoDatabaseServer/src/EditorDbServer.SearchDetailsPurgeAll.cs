/*
 * Answers component searches and per-component lookups from in-memory DataTable caches held by
 * oDbServer.oMemoryDb, and purges components flagged IsDelete "1" from My Database. Each lookup
 * builds a filter from the caller's text, loads rows through a SQLite adapter only when the cache
 * holds too few, copies the matches into a new table and returns that table serialized with
 * BinaryFormatter as a byte array. Every public method returns -10 when oDbServer is null; on an
 * exception it logs the error, returns -100 and calls RecycleDbServer. SearchForComponents and
 * PurgeAllDeletedComponents both claim the evCriticalOpInPrg event before they touch the caches
 * and set it again on their exits, so a search does not read the component cache while a purge is
 * changing it. The properties, functions and code lookups do not take that event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Zentevik.Pronto.SQLiteClient;
using System.IO;
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zentevik.Pronto.DatabaseServer
{
    public partial class EditorDbServer : MarshalByRefObject
    {
        /// <summary>
        /// Function to search the Component(Brand and Type) data for the given search words.
        /// </summary>
        /// <param name="bySearchDbTable">
        /// Output - Byte[] array representing System.Data.Table which contains the matching brand and type information. If no data in the table
        /// this function will return null.
        /// </param>
        /// <param name="strSearchCriteria">Search words separated by spaces. When empty all components are returned.</param>
        /// <param name="strControlType">Control type the components must have. Empty for all control types.</param>
        /// <returns>
        /// 1 in case of the successful completion of the function
        /// -10 in case when the Database server is not initialized.
        /// -100 in case of errors.
        /// </returns>
        public short SearchForComponents(DatabaseConstants.DatabaseType eDbType,
                                        out byte[] bySearchDbTable,
                                        string strSearchCriteria,
                                        string strControlType)
        {
            // The null check runs before the gate is touched, so an uninitialized server returns
            // -10 without waiting on or setting evCriticalOpInPrg.
            if (oDbServer == null)
            {
                bySearchDbTable = null;
                return -10;
            }
            // sRetVal stays 1 unless the catch block sets -100; the empty-criteria path returns
            // GetAllComponents' own code instead and never reads it.
            short sRetVal = (short)1;
            DataTable dtSearchComponent = null;
            // Records that the gate was already set before an early return, so the finally block
            // does not set it a second time on that path.
            bool bGateReleased = false;

            // The event serves as a single-holder gate: WaitOne blocks until no other critical
            // operation holds it and claims it, as the event resets itself. Every exit must call Set again, or all
            // later searches and purges wait forever.
            if (oDbServer.evCriticalOpInPrg != null)
            {
                oDbServer.evCriticalOpInPrg.WaitOne();
                // The explicit Reset keeps the event closed after WaitOne returns, until one of
                // the exits below sets it again.
                oDbServer.evCriticalOpInPrg.Reset();
            }

            // Everything after the gate is claimed runs inside this try, so the finally block can
            // release it; a null strSearchCriteria throws at Trim and ends on the -100 path with
            // the server recycled.
            try
            {
                // Trim and Split(' ') give the search words; "  sony tv " becomes SONY and TV,
                // while "SONY  TV" with two spaces gives SONY, an empty word and TV. An empty word
                // matches every row because StartsWith("") is true, so it never removes one.
                // Uppercasing both the words and each field makes the matching ignore case.
                string[] arrStrCriteria = strSearchCriteria.Trim().ToUpper().Split(' ');
                // After Trim the first word can be empty only when the whole criteria string was
                // empty or blank, because inner spaces can no longer start the trimmed string.
                if (arrStrCriteria[0] == string.Empty)
                {
                    bySearchDbTable = null;
                    // Any non-empty strControlType selects the IR list, whatever its text, and an
                    // empty one selects IR_AND_RS; a null strControlType also counts as non-empty
                    // here. The search words play no part on this path.
                    if (!(strControlType == string.Empty))
                    {
                        // Release the gate before returning, because GetAllComponents runs outside
                        // this lock. The finally block then skips its own Set.
                        oDbServer.evCriticalOpInPrg.Set();
                        bGateReleased = true;
                        // GetAllComponents fills bySearchDbTable itself and its return code
                        // becomes this method's result; dtSearchComponent is still null, so the
                        // finally block has nothing to dispose.
                        return oDbServer.GetAllComponents(eDbType, DatabaseConstants.ApplicationControlType.IR, out bySearchDbTable);
                    }
                    else
                    {
                        oDbServer.evCriticalOpInPrg.Set();
                        bGateReleased = true;
                        return oDbServer.GetAllComponents(eDbType, DatabaseConstants.ApplicationControlType.IR_AND_RS, out bySearchDbTable);
                    }
                }
                // The search runs over one of three cached component tables chosen by eDbType.
                // This branch applies no control-type filter; the else branch keeps only rows
                // whose ControlType equals strControlType, ignoring case. Both then use the same
                // word tests.
                if (strControlType.Equals("") == true)
                {
                    if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                    {
                        // A null cache leaves dtSearchComponent null, which yields a null output
                        // table while the method still returns 1.
                        if (oDbServer.oMemoryDb.dtMyDbComponents != null)
                        {
                            // Clone copies only the schema, so the result starts empty and
                            // matching rows are added by value through ItemArray, leaving the
                            // shared cache rows untouched.
                            dtSearchComponent = oDbServer.oMemoryDb.dtMyDbComponents.Clone();
                            for (int iRecordCount = 0; iRecordCount < oDbServer.oMemoryDb.dtMyDbComponents.Rows.Count; iRecordCount++)
                            {
                                // Only rows whose IsDelete is "0" are searchable; rows flagged "1"
                                // for purging or "2" by the purge's editor-running path are
                                // skipped.
                                if (oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["IsDelete"].ToString().Equals("0") == true)
                                {
                                    // The first word chooses candidates: it must start BrandName
                                    // or TypeName, start a later word in them (the leading space
                                    // in " " + word), or appear anywhere in ModelName. For
                                    // example, "TV" matches a brand "SMART TV" through the third
                                    // test but not "SMARTTV", while a model "KDL32TV1" matches
                                    // through the fifth.
                                    if (oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[0]))
                                    {
                                        // In this unfiltered My Database search PCX control types
                                        // are left out; a caller who passes "PCX" as
                                        // strControlType goes through the filtered branch below
                                        // and does get those rows.
                                        if (oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["ControlType"].ToString().ToUpper().Equals("PCX", StringComparison.CurrentCultureIgnoreCase) == true)
                                        {
                                            continue;
                                        }
                                        dtSearchComponent.Rows.Add(oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount].ItemArray);
                                    }
                                }
                            }

                            // Committing the added rows makes them Unchanged, so Delete below only
                            // marks them Deleted and leaves them in Rows. Without this, Delete
                            // would remove Added rows at once, shift the indexes and skip the row
                            // after each removed one.
                            dtSearchComponent.AcceptChanges();

                            // Every remaining word must also match the row by the same five tests;
                            // the inner loop starts at index 1 because word 0 already chose the
                            // row. For "SONY TV", a Sony row whose brand, type and model contain
                            // no word starting with TV is deleted here.
                            for (Int32 iRecordCount = 0; iRecordCount < dtSearchComponent.Rows.Count; iRecordCount++)
                            {
                                if (arrStrCriteria != null && arrStrCriteria.Length > 0)
                                {
                                    for (Int32 iSearchStringCount = 1; iSearchStringCount < arrStrCriteria.Length; iSearchStringCount++)
                                    {
                                        if (dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[iSearchStringCount]) == false
                                            )
                                        {
                                            // One failed word is enough to drop the row, so break
                                            // stops testing the words after it.
                                            dtSearchComponent.Rows[iRecordCount].Delete();
                                            break;
                                        }
                                    }
                                }
                            }

                            // This commit removes the rows marked Deleted above, leaving only
                            // those that matched every word.
                            dtSearchComponent.AcceptChanges();
                        }
                    }
                    else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                    {
                        if (oDbServer.oMemoryDb.dtFactoryDbComponents != null)
                        {
                            // The factory search uses the same word tests but has no IsDelete test
                            // and no PCX exclusion, so every factory row is a candidate.
                            dtSearchComponent = oDbServer.oMemoryDb.dtFactoryDbComponents.Clone();
                            for (Int32 iRecordCount = 0; iRecordCount < oDbServer.oMemoryDb.dtFactoryDbComponents.Rows.Count; iRecordCount++)
                            {
                                if (oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                    oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                    oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                    oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                    oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[0])
                                    )
                                {
                                    dtSearchComponent.Rows.Add(oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount].ItemArray);
                                }
                            }

                            // As in the My Database branch, this commit keeps the Delete calls
                            // below from removing rows immediately and shifting the indexes.
                            dtSearchComponent.AcceptChanges();

                            for (Int32 iRecordCount = 0; iRecordCount < dtSearchComponent.Rows.Count; iRecordCount++)
                            {
                                if (arrStrCriteria != null && arrStrCriteria.Length > 0)
                                {
                                    for (Int32 iSearchStringCount = 1; iSearchStringCount < arrStrCriteria.Length; iSearchStringCount++)
                                    {
                                        if (
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[iSearchStringCount]) == false
                                            )
                                        {
                                            dtSearchComponent.Rows[iRecordCount].Delete();
                                            break;
                                        }
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();
                        }
                    }
                    else if (eDbType == DatabaseConstants.DatabaseType.Other_Database)
                    {
                        if (oDbServer.oMemoryDb.dtOtherDbComponents != null)
                        {
                            // The Other Database search tests IsDelete as My Database does but
                            // does not exclude PCX control types.
                            dtSearchComponent = oDbServer.oMemoryDb.dtOtherDbComponents.Clone();
                            for (Int32 iRecordCount = 0; iRecordCount < oDbServer.oMemoryDb.dtOtherDbComponents.Rows.Count; iRecordCount++)
                            {
                                if (oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["IsDelete"].ToString().Equals("0") == true)
                                {
                                    if (oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[0])
                                        )
                                    {
                                        dtSearchComponent.Rows.Add(oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount].ItemArray);
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();

                            for (Int32 iRecordCount = 0; iRecordCount < dtSearchComponent.Rows.Count; iRecordCount++)
                            {
                                if (arrStrCriteria != null && arrStrCriteria.Length > 0)
                                {
                                    for (Int32 iSearchStringCount = 1; iSearchStringCount < arrStrCriteria.Length; iSearchStringCount++)
                                    {
                                        if (
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[iSearchStringCount]) == false
                                            )
                                        {
                                            dtSearchComponent.Rows[iRecordCount].Delete();
                                            break;
                                        }
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();
                        }
                    }
                    else
                    {
                        // An unknown eDbType leaves dtSearchComponent null, so the result is a
                        // null table with a return of 1, not an error code.
                        bySearchDbTable = null;
                    }
                }
                else
                {
                    if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                    {
                        if (oDbServer.oMemoryDb.dtMyDbComponents != null)
                        {
                            dtSearchComponent = oDbServer.oMemoryDb.dtMyDbComponents.Clone();
                            for (Int32 iRecordCount = 0; iRecordCount < oDbServer.oMemoryDb.dtMyDbComponents.Rows.Count; iRecordCount++)
                            {
                                // Here the control-type test joins the IsDelete test before the
                                // word match; the comparison ignores case, so "ir" and "IR" select
                                // the same rows. No PCX exclusion applies on this path.
                                if (oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["IsDelete"].ToString().Equals("0") == true
                                    && oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["ControlType"].ToString().Equals(strControlType, StringComparison.CurrentCultureIgnoreCase) == true)
                                {
                                    if (oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[0])
                                    )
                                    {
                                        dtSearchComponent.Rows.Add(oDbServer.oMemoryDb.dtMyDbComponents.Rows[iRecordCount].ItemArray);
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();

                            for (Int32 iRecordCount = 0; iRecordCount < dtSearchComponent.Rows.Count; iRecordCount++)
                            {
                                if (arrStrCriteria != null && arrStrCriteria.Length > 0)
                                {
                                    for (Int32 iSearchStringCount = 1; iSearchStringCount < arrStrCriteria.Length; iSearchStringCount++)
                                    {
                                        if (
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[iSearchStringCount]) == false
                                            )
                                        {
                                            dtSearchComponent.Rows[iRecordCount].Delete();
                                            break;
                                        }
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();
                        }
                    }
                    else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                    {
                        if (oDbServer.oMemoryDb.dtFactoryDbComponents != null)
                        {
                            dtSearchComponent = oDbServer.oMemoryDb.dtFactoryDbComponents.Clone();
                            for (Int32 iRecordCount = 0; iRecordCount < oDbServer.oMemoryDb.dtFactoryDbComponents.Rows.Count; iRecordCount++)
                            {
                                // Factory rows are filtered by control type only, with no IsDelete
                                // test, matching the unfiltered factory branch above.
                                if (
                                     oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["ControlType"].ToString().Equals(strControlType, StringComparison.CurrentCultureIgnoreCase) == true)
                                {
                                    if (
                                        oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[0])
                                        )
                                    {
                                        dtSearchComponent.Rows.Add(oDbServer.oMemoryDb.dtFactoryDbComponents.Rows[iRecordCount].ItemArray);
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();

                            for (Int32 iRecordCount = 0; iRecordCount < dtSearchComponent.Rows.Count; iRecordCount++)
                            {
                                if (arrStrCriteria != null && arrStrCriteria.Length > 0)
                                {
                                    for (Int32 iSearchStringCount = 1; iSearchStringCount < arrStrCriteria.Length; iSearchStringCount++)
                                    {
                                        if (
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[iSearchStringCount]) == false
                                            )
                                        {
                                            dtSearchComponent.Rows[iRecordCount].Delete();
                                            break;
                                        }
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();
                        }

                    }
                    else if (eDbType == DatabaseConstants.DatabaseType.Other_Database)
                    {
                        if (oDbServer.oMemoryDb.dtOtherDbComponents != null)
                        {
                            dtSearchComponent = oDbServer.oMemoryDb.dtOtherDbComponents.Clone();
                            for (Int32 iRecordCount = 0; iRecordCount < oDbServer.oMemoryDb.dtOtherDbComponents.Rows.Count; iRecordCount++)
                            {
                                // Other Database rows need both IsDelete "0" and the requested
                                // control type, as in the My Database branch.
                                if (
                                    oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["IsDelete"].ToString().Equals("0") == true
                                    && oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["ControlType"].ToString().Equals(strControlType, StringComparison.CurrentCultureIgnoreCase) == true
                                    )
                                {
                                    if (
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[0]) ||
                                        oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[0])
                                         )
                                    {
                                        dtSearchComponent.Rows.Add(oDbServer.oMemoryDb.dtOtherDbComponents.Rows[iRecordCount].ItemArray);
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();

                            for (Int32 iRecordCount = 0; iRecordCount < dtSearchComponent.Rows.Count; iRecordCount++)
                            {
                                if (arrStrCriteria != null && arrStrCriteria.Length > 0)
                                {
                                    for (Int32 iSearchStringCount = 1; iSearchStringCount < arrStrCriteria.Length; iSearchStringCount++)
                                    {
                                        if (
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().StartsWith(arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["BrandName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["TypeName"].ToString().ToUpper().Contains(" " + arrStrCriteria[iSearchStringCount]) == false &&
                                            dtSearchComponent.Rows[iRecordCount]["ModelName"].ToString().ToUpper().Contains(arrStrCriteria[iSearchStringCount]) == false
                                            )
                                        {
                                            dtSearchComponent.Rows[iRecordCount].Delete();
                                            break;
                                        }
                                    }
                                }
                            }

                            dtSearchComponent.AcceptChanges();
                        }

                    }
                    else
                    {
                        bySearchDbTable = null;
                    }
                }

                // A search that matches no rows still reaches this point with an empty table,
                // which is serialized like any other; only a null cache or an unknown eDbType
                // gives a null output.
                if (dtSearchComponent != null)
                {
                    dtSearchComponent.AcceptChanges();

                    using (MemoryStream memStream = new MemoryStream())
                    {
                        BinaryFormatter binFormatter = new BinaryFormatter();

                        // BinaryFormatter writes the whole DataTable, schema and rows, so the
                        // caller has to deserialize the bytes back into a DataTable.
                        binFormatter.Serialize(memStream, dtSearchComponent);
                        bySearchDbTable = memStream.ToArray();
                    }
                }
                else
                {
                    bySearchDbTable = null;
                }
            }
            catch (Exception ExSearch)
            {
                // Whatever partial result existed is discarded, so the caller sees a null table
                // together with -100.
                bySearchDbTable = null;

                sRetVal = -100;
                WriteToEventLog(ExSearch.Message + Environment.NewLine + ExSearch.StackTrace, EventLogEntryType.Error);
                // The failure is logged with its stack trace before RecycleDbServer is called, so
                // the cause survives the recycle.
                oDbServer.RecycleDbServer();
            }
            finally
            {
                // The result table is a private copy, so disposing it here leaves the caches
                // intact; its bytes are already in bySearchDbTable.
                if (dtSearchComponent != null)
                {
                    dtSearchComponent.Dispose();
                    dtSearchComponent = null;
                }

                // The gate is released on every path through the try, including errors, unless
                // it was already released before GetAllComponents.
                if (!bGateReleased)
                {
                    oDbServer.evCriticalOpInPrg.Set();
                }
            }

            return sRetVal;
        }

        /// <summary>
        /// A function to return the data table pertaining to a component.
        /// This data table present the screens/Layout of a Component that gets viewed to a end user.
        /// </summary>
        /// <param name="byComponentDetails">
        /// Output - System.Data.DataTable stored in byte[] format representing the controls present
        /// on the screens for a paritcular component. Or a null in case of error.
        /// </param>
        /// <param name="strSetOfCodesID">Set of codes id for which the details are to be retreived from the database. THis is the parameter
        /// which acts as a filter for the function.</param>
        /// <returns>
        /// 1 in case of the successful completion of the function
        /// -10 in case when the Database server is not initialized.
        /// -100 in case of errors.
        /// </returns>
        public short GetComponentProperties(DatabaseConstants.DatabaseType eDbType, out byte[] byComponentDetails,
                                                string strSetOfCodesID)
        {
            // The null check comes before the try, so an uninitialized server returns -10 without
            // a log entry or a recycle.
            if (oDbServer == null)
            {
                byComponentDetails = null;
                return -10;
            }
            short sRetVal = (short)1;
            DataTable dtComponentDetails = null;

            try
            {
                // Single quotes are doubled before the id is wrapped, so the value cannot close
                // the string literal early; the id AB'C becomes the filter SetOfCodesId = 'AB''C'.
                // A null id throws here and ends on the -100 path.
                strSetOfCodesID = strSetOfCodesID.Replace("'", "''");
                strSetOfCodesID = strSetOfCodesID.Insert(0, "SetOfCodesId = '");
                // The same filter text is used both as the DataView row filter and as the text
                // passed to the adapter's Fill, so it has to be valid for both.
                strSetOfCodesID = strSetOfCodesID.Insert(strSetOfCodesID.Length, "'");

                if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                {
                    // The filter is set on a local view of the shared table, so other users of
                    // the table are not affected.
                    DataView dvProperties = new DataView(oDbServer.oMemoryDb.dtMyDbComponentProperties, strSetOfCodesID, "", DataViewRowState.CurrentRows);
                    // The database is read only when the cache holds no current row for this id;
                    // once any row is cached, later calls for the same id are served from memory.
                    if (dvProperties.Count == 0)
                    {
                        // Fill loads the rows for this filter into the cached table passed by ref,
                        // and AcceptChanges then marks them Unchanged so they do not appear as
                        // pending changes of the cache.
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(strSetOfCodesID, ref oDbServer.oMemoryDb.dtMyDbComponentProperties);
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                    }

                    // The view follows its table, so it includes the newly loaded rows before they
                    // are copied out.
                    dtComponentDetails = dvProperties.ToTable();
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    // Factory properties follow the same load-on-miss steps against
                    // dtFactoryDbComponentsProperties, with a view that is local to this call.
                    DataView dvProperties = new DataView(oDbServer.oMemoryDb.dtFactoryDbComponentsProperties, strSetOfCodesID, "", DataViewRowState.CurrentRows);
                    if (dvProperties.Count == 0)
                    {
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(strSetOfCodesID, ref oDbServer.oMemoryDb.dtFactoryDbComponentsProperties);
                        oDbServer.oMemoryDb.dtFactoryDbComponentsProperties.AcceptChanges();
                    }
                    dtComponentDetails = dvProperties.ToTable();
                }
                else
                {
                    // Any other eDbType leaves the table null, so the Constraints call below
                    // throws and the method returns -100 and recycles the server.
                    dtComponentDetails = null;
                }

                // The copied table receives a unique primary-key constraint named PK_ plus its
                // table name on the first column; duplicate values in that column make Add throw,
                // which also ends on the -100 path.
                dtComponentDetails.Constraints.Add("PK_" + dtComponentDetails.TableName, dtComponentDetails.Columns[0], true);

                using (MemoryStream memStream = new MemoryStream())
                {
                    BinaryFormatter binFormatter = new BinaryFormatter();

                    binFormatter.Serialize(memStream, dtComponentDetails);
                    byComponentDetails = memStream.ToArray();
                }
            }
            catch (Exception ExComponentDetails)
            {
                byComponentDetails = null;

                sRetVal = -100;
                WriteToEventLog(ExComponentDetails.Message + Environment.NewLine + ExComponentDetails.StackTrace, EventLogEntryType.Error);

                oDbServer.RecycleDbServer();
            }
            finally
            {
                // Only the private copy is disposed; the cached tables stay loaded for later
                // calls.
                if (dtComponentDetails != null)
                {
                    dtComponentDetails.Dispose();
                    dtComponentDetails = null;
                }

            }
            return sRetVal;
        }

        /// <summary>
        /// A function to return the data table pertaining to the list of functions for a component.
        /// </summary>
        /// <param name="byComponentFunctions">
        /// Output - System.Data.DataTable stored in byte[] format representing the set of functions available for a 
        /// particular component. Or a null in case of error.
        /// </param>
        /// <param name="strSetOfCodesID">Set of codes id for which the function details are to be retreived from the database. THis is the parameter
        /// which acts as a filter for the function.</param>
        /// <returns>
        /// 1 in case of the successful completion of the function
        /// -10 in case when the Database server is not initialized.
        /// -100 in case of errors.
        /// </returns>
        public short GetComponentFunctions(DatabaseConstants.DatabaseType eDbType, out byte[] byComponentFunctions,
                                            string strSetOfCodesID)
        {
            if (oDbServer == null)
            {
                byComponentFunctions = null;
                return -10;
            }

            short sRetVal = (short)1;
            DataTable dtComponentDetails = null;

            try
            {
                strSetOfCodesID = strSetOfCodesID.Replace("'", "''");
                strSetOfCodesID = strSetOfCodesID.Insert(0, "SetOfCodesId = '");
                strSetOfCodesID = strSetOfCodesID.Insert(strSetOfCodesID.Length, "'");

                if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                {
                    // Unlike GetComponentProperties, this sets RowFilter and Sort on the shared
                    // table's DefaultView, so the filter stays in place after the call and other
                    // code reading that DefaultView sees only this component's rows.
                    oDbServer.oMemoryDb.dtMyDbFunctions.DefaultView.RowFilter = strSetOfCodesID;
                    // Sorting on CodeId makes the copy taken below come out in code order.
                    oDbServer.oMemoryDb.dtMyDbFunctions.DefaultView.Sort = "CodeId";

                    // The database is read only when the view shows no rows for this SetOfCodesId,
                    // so functions already cached are not loaded again.
                    if (oDbServer.oMemoryDb.dtMyDbFunctions.DefaultView.Count == 0)
                    {
                        // " ORDER BY CodeId " is appended to the filter text given to Fill, so the
                        // loaded rows arrive in code order as well.
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(strSetOfCodesID + " ORDER BY CodeId ", ref oDbServer.oMemoryDb.dtMyDbFunctions);
                        oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                    }
                    // ToTable applies the view's filter and sort, so the copy holds just this
                    // component's functions ordered by CodeId.
                    dtComponentDetails = oDbServer.oMemoryDb.dtMyDbFunctions.DefaultView.ToTable();
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    oDbServer.oMemoryDb.dtFactoryDbFunctions.DefaultView.RowFilter = strSetOfCodesID;
                    oDbServer.oMemoryDb.dtFactoryDbFunctions.DefaultView.Sort = "CodeId";

                    if (oDbServer.oMemoryDb.dtFactoryDbFunctions.DefaultView.Count == 0)
                    {
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(strSetOfCodesID + " ORDER BY CodeId ", ref oDbServer.oMemoryDb.dtFactoryDbFunctions);
                        oDbServer.oMemoryDb.dtFactoryDbFunctions.AcceptChanges();
                    }
                    dtComponentDetails = oDbServer.oMemoryDb.dtFactoryDbFunctions.DefaultView.ToTable();
                }
                else
                {
                    dtComponentDetails = null;
                }

                // The copy gets the same PK_ primary key on its first column as in
                // GetComponentProperties, and duplicate first-column values end on the -100 path.
                dtComponentDetails.Constraints.Add("PK_" + dtComponentDetails.TableName, dtComponentDetails.Columns[0], true);

                using (MemoryStream memStream = new MemoryStream())
                {
                    BinaryFormatter binFormatter = new BinaryFormatter();

                    binFormatter.Serialize(memStream, dtComponentDetails);
                    byComponentFunctions = memStream.ToArray();
                }
            }
            catch (Exception ExComponentDetails)
            {
                byComponentFunctions = null;

                sRetVal = -100;
                WriteToEventLog(ExComponentDetails.Message + Environment.NewLine + ExComponentDetails.StackTrace, EventLogEntryType.Error);
                oDbServer.RecycleDbServer();
            }
            finally
            {
                if (dtComponentDetails != null)
                {
                    dtComponentDetails.Dispose();
                    dtComponentDetails = null;
                }

            }
            return sRetVal;
        }

        /// <summary>
        /// Function to return the details of the functions for a particular code ids. Actually this function 
        /// does the lookup of the details functionality. Given a code id the details of the function such as HEX Code,
        /// LIRC Code etc. may be looked up from this function.
        /// </summary>
        /// <param name="byFunctionCodeDetails">
        /// Output - System.Data.DataTable stored in byte[] format representing the code details. Or a null in case of error.
        /// </param>
        /// <param name="strCodeIDs">
        /// Code IDs separated by comma for which the details are to be retreived from the database. THis is the parameter
        /// which acts as a filter for the function.</param>
        /// <returns>
        /// 1 in case of the successful completion of the function
        /// -10 in case when the Database server is not initialized.
        /// -100 in case of errors.
        /// </returns>
        public short GetCodeDetails(DatabaseConstants.DatabaseType eDbType, out byte[] byFunctionCodeDetails,
                                        string strCodeIDs)
        {
            if (oDbServer == null)
            {
                byFunctionCodeDetails = null;
                return -10;
            }
            short sRetVal = (short)1;
            DataTable dtComponentDetails = null;

            try
            {
                // QuoteCodeIdList quotes each id, so the input 12, '34' becomes '12', '34' and
                // then the filter CodeId IN ('12', '34'). A null list throws inside it and ends on
                // the -100 path.
                strCodeIDs = QuoteCodeIdList(strCodeIDs);
                strCodeIDs = strCodeIDs.Insert(0, "CodeId IN (");
                strCodeIDs = strCodeIDs.Insert(strCodeIDs.Length, ")");

                if (eDbType == DatabaseConstants.DatabaseType.My_Database)
                {
                    oDbServer.oMemoryDb.dtMyDbCodes.DefaultView.RowFilter = strCodeIDs;
                    int iCodeIDCount = 0;
                    if (strCodeIDs != null)
                    {
                        // Counting commas in the finished filter gives the number of ids, and one
                        // is added; for CodeId IN ('1', '2', '3') the split yields 3 pieces and
                        // iCodeIDCount becomes 4, so the reload below runs unless the view shows
                        // at least four rows.
                        iCodeIDCount = strCodeIDs.Split(',').Length;
                        iCodeIDCount++;
                    }
                    if (oDbServer.oMemoryDb.dtMyDbCodes.DefaultView.Count == 0 || oDbServer.oMemoryDb.dtMyDbCodes.DefaultView.Count < iCodeIDCount)
                    {
                        // Clear empties the shared codes cache before Fill, so after a reload it
                        // holds only the requested codes and rows cached by earlier calls are
                        // gone.
                        oDbServer.oMemoryDb.dtMyDbCodes.Clear();
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(strCodeIDs + " ORDER BY CodeId ", ref oDbServer.oMemoryDb.dtMyDbCodes);
                        oDbServer.oMemoryDb.dtMyDbCodes.AcceptChanges();
                    }
                    dtComponentDetails = oDbServer.oMemoryDb.dtMyDbCodes.DefaultView.ToTable();
                }
                else if (eDbType == DatabaseConstants.DatabaseType.Factory_Database)
                {
                    // The filter is left on the shared DefaultView of the factory codes cache
                    // after the call, as in the My Database branch.
                    oDbServer.oMemoryDb.dtFactoryDbCodes.DefaultView.RowFilter = strCodeIDs;

                    // The factory branch reloads when fewer rows are cached than codes requested,
                    // clearing the cache first as the My Database branch does.
                    if (oDbServer.oMemoryDb.dtFactoryDbCodes.DefaultView.Count < strCodeIDs.Split(',').Length)
                    {
                        oDbServer.oMemoryDb.dtFactoryDbCodes.Clear();
                        oDbServer.oMemoryDb.oSqliteAdapter.Fill(strCodeIDs + " ORDER BY CodeId ", ref oDbServer.oMemoryDb.dtFactoryDbCodes);
                        oDbServer.oMemoryDb.dtFactoryDbCodes.AcceptChanges();
                    }
                    dtComponentDetails = oDbServer.oMemoryDb.dtFactoryDbCodes.DefaultView.ToTable();
                }
                else
                {
                    // Any other eDbType leaves the table null, so the Constraints call below
                    // throws and the method returns -100 and recycles the server.
                    dtComponentDetails = null;
                }

                // The first column of the copy becomes its primary key, so a code id listed twice
                // in the cache makes Add throw and the call return -100.
                dtComponentDetails.Constraints.Add("PK_" + dtComponentDetails.TableName, dtComponentDetails.Columns[0], true);

                using (MemoryStream memStream = new MemoryStream())
                {
                    BinaryFormatter binFormatter = new BinaryFormatter();

                    binFormatter.Serialize(memStream, dtComponentDetails);
                    byFunctionCodeDetails = memStream.ToArray();
                }
            }
            catch (Exception ExComponentDetails)
            {
                byFunctionCodeDetails = null;

                sRetVal = -100;
                WriteToEventLog(ExComponentDetails.Message + Environment.NewLine + ExComponentDetails.StackTrace, EventLogEntryType.Error);
                oDbServer.RecycleDbServer();

            }
            finally
            {
                if (dtComponentDetails != null)
                {
                    dtComponentDetails.Dispose();
                    dtComponentDetails = null;
                }

            }
            return sRetVal;
        }

        /// <summary>
        /// Turns a comma-separated id list into single-quoted literals for a CodeId IN (...)
        /// filter: each piece is trimmed, one enclosing pair of quotes is removed, inner quotes are
        /// doubled and the pieces are joined with ", ". The input " 12 ,'34', a'b" becomes '12',
        /// '34', 'a''b'; an empty input gives '' and a trailing comma adds an empty literal.
        /// </summary>
        private static string QuoteCodeIdList(string strCodeIDs)
        {
            string[] arrCodeIds = strCodeIDs.Split(',');
            for (int iIndex = 0; iIndex < arrCodeIds.Length; iIndex++)
            {
                string strCodeId = arrCodeIds[iIndex].Trim();
                // The length test keeps a lone quote from being stripped; the piece ' is doubled
                // and wrapped instead, giving ''''.
                if (strCodeId.Length >= 2 && strCodeId.StartsWith("'") && strCodeId.EndsWith("'"))
                {
                    strCodeId = strCodeId.Substring(1, strCodeId.Length - 2);
                }
                arrCodeIds[iIndex] = "'" + strCodeId.Replace("'", "''") + "'";
            }
            return string.Join(", ", arrCodeIds);
        }

        /// <summary>
        /// Function to purge all the marked deleted brand and component in the database. The filtering field for
        /// purging the component would be the IsDelete flag.
        /// </summary>
        /// <returns>
        /// 1 in case of the successful completion of the function, or when the database is not My Database.
        /// 2 in case when an editor process is running; the components are only marked and not deleted.
        /// -10 in case when the Database server is not initialized.
        /// -100 in case of errors.
        /// </returns>
        public short PurgeAllDeletedComponents(DatabaseConstants.DatabaseType eDBType)
        {
            // The null check needs no gate, so it returns -10 before anything is claimed.
            if (oDbServer == null)
            {
                return -10;
            }

            // Only My Database is purged; any other eDbType returns 1 at once, without taking the
            // gate or changing anything.
            if (eDBType == DatabaseConstants.DatabaseType.My_Database)
            {
                // This is the gate SearchForComponents also takes, so a search does not read the
                // component caches while rows here are being marked or deleted.
                if (oDbServer.evCriticalOpInPrg != null)
                {
                    oDbServer.evCriticalOpInPrg.WaitOne();
                    oDbServer.evCriticalOpInPrg.Reset();
                }

                // Starts at 1 and later has the cascade delete's result added to it; see the check
                // after DeleteRowsCascade for which sums count as success.
                short sRetVal = (short)(1);

                DataTable dtComponents = null;
                DataRow drBrands = null;
                SQLiteAdapter sqlAdapter = null;

                try
                {
                    drBrands = null;

                    // The filter stays on the shared DefaultView after the method returns; ToTable
                    // copies only the rows flagged "1" for purging.
                    oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.RowFilter = "IsDelete='1'";
                    dtComponents = oDbServer.oMemoryDb.dtMyDbComponents.DefaultView.ToTable();

                    // The copy gets a primary key on its first column plus the Dirty markers and
                    // the FK_Col_Name property, because this copy is the table handed to
                    // UpdateRows or DeleteRowsCascade below.
                    dtComponents.Constraints.Add("PK_" + dtComponents.TableName, dtComponents.Columns[0], true);
                    dtComponents.Columns["IsDelete"].ExtendedProperties["Dirty"] = "1";
                    dtComponents.Columns["BrandName"].ExtendedProperties["Dirty"] = "-1";
                    dtComponents.Columns["TypeName"].ExtendedProperties["Dirty"] = "-1";
                    dtComponents.ExtendedProperties.Add("FK_Col_Name", "SetOfCodesId");

                    // A new adapter instance is created for this purge instead of using
                    // oMemoryDb.oSqliteAdapter.
                    sqlAdapter = new SQLiteAdapter();

                    Process[] proEditProcess9000 = Process.GetProcessesByName("ProntoEdit Professional");
                    Process[] proEditProcess9400 = Process.GetProcessesByName("ProntoEdit Professional 9400 1.1");
                    // When either editor process is running, nothing is deleted: each flagged
                    // component goes from IsDelete "1" to "2" and the method returns 2.
                    if (proEditProcess9000.Length > 0 || proEditProcess9400.Length > 0)
                    {
                        for (int iRecordCount = 0; iRecordCount < dtComponents.Rows.Count; iRecordCount++)
                        {
                            // The value "2" keeps the row out of later purges, whose filter is
                            // IsDelete='1', and out of searches, which require "0".
                            dtComponents.Rows[iRecordCount]["IsDelete"] = "2";

                            // Rows.Find relies on a primary key on the cache; a component without
                            // a cached properties or component row is skipped rather than treated
                            // as an error.
                            DataRow row = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(dtComponents.Rows[iRecordCount]["SetOfCodesId"].ToString());
                            if (row != null)
                            {
                                row["IsDelete"] = "2";
                            }
                            DataRow dtrw = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(dtComponents.Rows[iRecordCount]["SetOfCodesId"].ToString());
                            if (dtrw != null)
                            {
                                dtrw["IsDelete"] = "2";
                            }
                            // The caches are committed after each row, so the "2" flags are not
                            // left pending where a later RejectChanges could undo them.
                            oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                            oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                        }

                        dtComponents.AcceptChanges();

                        // The copy, committed with "2" in IsDelete, is passed to the adapter's
                        // UpdateRows before the early return.
                        sqlAdapter.UpdateRows(ref dtComponents);

                        dtComponents.Dispose();
                        // The finally block runs on this return as well and sets the event again,
                        // and a Set on an event that is already set changes nothing.
                        oDbServer.evCriticalOpInPrg.Set();
                        return 2;   //don't delete data in Sqlite file
                    }

                    // Collects the CodeIds of one component's functions; it is emptied at the end
                    // of each component's pass.
                    StringBuilder sbCodeIds = new StringBuilder(64);

                    for (Int32 iRecordCount = 0; iRecordCount < dtComponents.Rows.Count; iRecordCount++)
                    {
                        // The component's function rows come from the cache and are loaded with
                        // the adapter first when none are cached, so each of them can be deleted
                        // below.
                        DataRow[] drArrFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + dtComponents.Rows[iRecordCount]["SetOfCodesId"].ToString() + "'");
                        if (drArrFunctions.Length <= 0)
                        {
                            sqlAdapter.Fill("SetOfCodesId = '" + dtComponents.Rows[iRecordCount]["SetOfCodesId"].ToString() + "'", ref oDbServer.oMemoryDb.dtMyDbFunctions);
                            oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();
                            drArrFunctions = oDbServer.oMemoryDb.dtMyDbFunctions.Select("SetOfCodesId = '" + dtComponents.Rows[iRecordCount]["SetOfCodesId"].ToString() + "'");
                        }
                        // For each function, its code row in the cached codes table is marked
                        // deleted, its CodeId is appended to the list and the function row itself
                        // is marked deleted.
                        for (Int32 iFuncArr = 0; iFuncArr < drArrFunctions.GetLength(0); iFuncArr++)
                        {
                            DataRow[] drCodes = oDbServer.oMemoryDb.dtMyDbCodes.Select("CodeId = '" + drArrFunctions[iFuncArr]["CodeId"].ToString() + "'");

                            if (drCodes.Length > 0)
                            {
                                // Only the first code row with this CodeId is marked deleted.
                                drCodes[0].Delete();
                            }

                            if (drArrFunctions[iFuncArr]["CodeId"] != null)
                            {
                                sbCodeIds.Append(drArrFunctions[iFuncArr]["CodeId"].ToString());
                                sbCodeIds.Append(", ");
                                drArrFunctions[iFuncArr].Delete();
                            }
                        }
                        // Removes the trailing ", " left by the loop; CodeIds 5 and 9 give "5, 9,
                        // " and then "5, 9".
                        if (sbCodeIds.Length > 2)
                        {
                            sbCodeIds.Remove(sbCodeIds.Length - 2, 2);
                        }
                        
                        // The component row and its properties row are found by SetOfCodesId in
                        // the caches and marked deleted; a missing row is skipped.
                        drBrands = oDbServer.oMemoryDb.dtMyDbComponents.Rows.Find(dtComponents.Rows[iRecordCount]["SetOfCodesId"]);
                        if(drBrands != null)
                        {
                            drBrands.Delete();
                        }

                        drBrands = oDbServer.oMemoryDb.dtMyDbComponentProperties.Rows.Find(dtComponents.Rows[iRecordCount]["SetOfCodesId"]);
                        if (drBrands != null)
                        {
                            drBrands.Delete();
                        }

                        // The temporary table is named from DatabaseView.M_Codes and receives the
                        // rows the query below returns.
                        DataTable dtMyDbCodeLink = new DataTable(DatabaseConstants.DatabaseView.M_Codes.ToString());
                        // The query keeps only the CodeIds that appear exactly once in M_CodeLink;
                        // ids 5 and 9 give SELECT DISTINCT CodeId FROM M_CodeLink WHERE CodeId IN
                        // (5, 9) GROUP BY CodeId HAVING COUNT(CODEID) = 1, so a code listed twice
                        // there is left out. The ids are inserted without quotes.
                        sbCodeIds.Insert(0, "SELECT DISTINCT CodeId FROM M_CodeLink WHERE CodeId IN (");
                        sbCodeIds.Append(") GROUP BY CodeId HAVING COUNT(CODEID) = 1");
                        string strExecute = sbCodeIds.ToString();
                        SQLiteCommand sqlCmd = new SQLiteCommand(ref strExecute);

                        sqlCmd.ExecuteReader(ref dtMyDbCodeLink);
                        // Clearing the builder here keeps this component's ids out of the next
                        // component's query.
                        sbCodeIds.Remove(0, sbCodeIds.Length);

                        // The rows the query returned are passed to the adapter's DeleteRows, and
                        // the temporary table is disposed right after.
                        sqlAdapter.DeleteRows(ref dtMyDbCodeLink);
                        dtMyDbCodeLink.Dispose();
                        dtMyDbCodeLink = null;
                    }

                    // The purged copy and the functions cache, with its function rows marked
                    // deleted, go to DeleteRowsCascade in one call.
                    DataTable[] dtTables = new DataTable[]{ dtComponents, oDbServer.oMemoryDb.dtMyDbFunctions };

                    // The cascade result is added to the initial 1: a result of 0 gives 1 and -1
                    // gives 0, and both pass the check below, while -2 gives -1 and rolls the
                    // caches back. This sum is also what the method returns.
                    sRetVal += (short)sqlAdapter.DeleteRowsCascade(ref dtTables);

                    // On success the pending deletes in all four caches are committed; otherwise
                    // RejectChanges restores the rows still marked deleted, so the caches match a
                    // database that was not changed.
                    if (sRetVal >= 0)
                    {
                        oDbServer.oMemoryDb.dtMyDbCodes.AcceptChanges();
                        oDbServer.oMemoryDb.dtMyDbFunctions.AcceptChanges();

                        oDbServer.oMemoryDb.dtMyDbComponents.AcceptChanges();
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.AcceptChanges();
                    }
                    else
                    {
                        oDbServer.oMemoryDb.dtMyDbCodes.RejectChanges();
                        oDbServer.oMemoryDb.dtMyDbFunctions.RejectChanges();

                        oDbServer.oMemoryDb.dtMyDbComponents.RejectChanges();
                        oDbServer.oMemoryDb.dtMyDbComponentProperties.RejectChanges();
                    }
                }
                catch (Exception Ex)
                {
                    // The exception is logged with its stack trace, -100 is returned and
                    // RecycleDbServer is called.
                    WriteToEventLog(Ex.Message + Environment.NewLine + Ex.StackTrace, EventLogEntryType.Error);
                    sRetVal = -100;
                    oDbServer.RecycleDbServer();
                }
                finally
                {
                    // Disposes the copy on every exit, including the early return with 2, which
                    // already disposed it once.
                    if (dtComponents != null)
                    {
                        dtComponents.Dispose();
                        dtComponents = null;
                    }

                    // The gate is set on every exit of the purge path, including exceptions, so
                    // later searches and purges are not left waiting.
                    oDbServer.evCriticalOpInPrg.Set();
                }
                return sRetVal;
            }
            else
            {
                return 1;
            }
        }
    }
}
