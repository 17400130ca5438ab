/*
 * Keeps a local SQLite store of settings, companies, ZALMENIX records, NRC townships, states and
 * townships, reached through one shared async sqlite-net connection. The constructor opens the
 * file and blocks until every table exists, so every other method can assume the tables are
 * present. Get methods return whole tables, except that ZALMENIX reads return only active rows.
 * Save methods take a dynamic collection of rows and, for each row, look up its key field and then
 * insert or update, blocking on each call. Deleting or marking ZALMENIX rows through
 * DeleteZALMENIXListAsync changes what GetZALMENIXListAsync returns.
 */
using SellaLor.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SellaLor.DataBase
{
    public class SQLLiteModelDataBase
    {
        /// <summary>
        /// Single connection shared by every method; it is set only in the constructor.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public SQLLiteModelDataBase(string dbPath)
        {
            // The second argument makes sqlite-net store DateTime values as ticks.
            database = new SQLiteAsyncConnection(dbPath,true);
            // Each Wait blocks until its table exists, so nothing can query a table before it has
            // been created.
            database.CreateTableAsync<SettingModel>().Wait();
            database.CreateTableAsync<CompanyModel>().Wait();
            database.CreateTableAsync<ZALMENIXModel>().Wait();
            database.CreateTableAsync<NrcModel>().Wait();
            database.CreateTableAsync<StateModel>().Wait();
            database.CreateTableAsync<TownshipModel>().Wait();
        }

        public Task<List<CompanyModel>> GetCompanyListAsync()
        {
            return database.Table<CompanyModel>().ToListAsync();
        }
        /// <summary>
        /// Upserts by CompanyVerificationID: a row whose ID is already stored is updated, otherwise
        /// it is inserted. Nothing is returned, and an exception stops the remaining rows and is
        /// only written to the console.
        /// </summary>
        public void SaveCompanyListAsync(dynamic item)
        {
            try
            {
   
                foreach (dynamic row in item)
                {
                   // Copied into a typed local so the query lambda compares a plain string rather
                   // than a dynamic member.
                   string CompanyVerificationID =  row.CompanyVerificationID;
                    if (database.Table<CompanyModel>().Where(i => i.CompanyVerificationID == CompanyVerificationID).FirstOrDefaultAsync().Result == null)
                    {
                        // sqlite-net picks the target table from the row's runtime type, so each
                        // row must be an instance of the mapped model.
                        database.InsertAsync(row).Wait();
                    }
                    else
                    {
                        database.UpdateAsync(row).Wait();

                    }
                }
               
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public Task<List<ZALMENIXModel>> GetZALMENIXListAsync()
        {
            // Only rows with isactive set to true are returned, so rows marked inactive by
            // DeleteZALMENIXListAsync stay hidden here.
            return database.Table<ZALMENIXModel>().Where(x=>x.isactive==true).ToListAsync();
        }

        /// <summary>
        /// Awaits each insert or update, unlike the other save methods. It returns true once every
        /// row is saved, or false if any step throws; rows saved before the failure stay saved.
        /// </summary>
        public async Task<dynamic> SaveZALMENIXListAsync(dynamic item)
        {
            try
            {
                foreach (dynamic row in item)
                {
                    // Goes through ToString and TryParse so that a string or numeric id both work;
                    // text that can't be parsed leaves zalmenixID at 0, so the lookup checks for
                    // an existing row with id 0.
                    string did =  row.zalmenix_id.ToString();
                    int zalmenixID = 0;
                    int.TryParse(did, out zalmenixID);
                    if (database.Table<ZALMENIXModel>().Where(i => i.zalmenix_id == zalmenixID).FirstOrDefaultAsync().Result == null)
                    {
                        await database.InsertAsync(row);
                    }
                    else
                    {
                        await database.UpdateAsync(row);

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return false;
           
        }

        /// <summary>
        /// Loads the whole table and then deletes rows one at a time. It returns false if a delete
        /// throws, and rows deleted before that stay deleted.
        /// </summary>
        public async Task<dynamic> DeleteAllZALMENIXList()
        {
            try
            {
                var list = database.Table<ZALMENIXModel>().ToListAsync().Result;
                foreach (var l in list)
                {
                   await database.DeleteAsync(l);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return false;

        }

        /// <summary>
        /// The literal "ClearAll" deletes every ZALMENIX row. Any other value is read as a
        /// comma-separated list of ids to hide: those rows become inactive and every other row is
        /// set back to active.
        /// </summary>
        public  void  DeleteZALMENIXListAsync(String list)
        {
           
            try
            {
              
                if(list == "ClearAll")
                {
                    var todeletelist = database.Table<ZALMENIXModel>().ToListAsync().Result;
                    foreach (var l in todeletelist)
                    {
                       database.DeleteAsync(l).Wait();
                      
                    }
                }
                else
                {
                    // Entries are compared as exact text, so "3,7" hides rows 3 and 7, but in "3,
                    // 7" the entry " 7" matches no id.
                    string[] idlist = list.Split(',');
                    var tomarklist = database.Table<ZALMENIXModel>().ToListAsync().Result;

                    foreach (var l in tomarklist)
                    {
                        // Every row is reset to active first, so an id left out of this call
                        // becomes visible again.
                        l.isactive = true;
                        if (idlist.Contains(l.zalmenix_id.ToString()))
                        {
                            l.isactive = false;
                        }
                        // Every row is written back, whether or not its flag changed.
                        database.UpdateAsync(l).Wait();

                    }
                   
                }
                

              
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            
        }

        public Task<ZALMENIXModel> GetZALMENIXModelAsync(long id)
        {

            return database.Table<ZALMENIXModel>().Where(i => i.zalmenix_id == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Upsert keyed by SettingName: a new name adds a row, and an existing name has its value
        /// overwritten.
        /// </summary>
        public void SaveSetting(string keynname, string value)
        {
            try
            {
                SettingModel item = database.Table<SettingModel>().Where(i => i.SettingName == keynname).FirstOrDefaultAsync().Result;
                if (item == null)
                {
                    item = new SettingModel();
                    item.SettingName = keynname;
                    item.SettingValue = value;
                    database.InsertAsync(item).Wait();
                }
                else
                {
                    item.SettingValue = value;
                    database.UpdateAsync(item).Wait();
                }

            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);


            }
        }

        /// <summary>
        /// If no row is found or the lookup throws, "fontsetting" falls back to "unicode" and any
        /// other key falls back to an empty string.
        /// </summary>
        public string GetSettingValue(String keyname)
        {
            try
            {
                SettingModel item = database.Table<SettingModel>().Where(i => i.SettingName == keyname).FirstOrDefaultAsync().Result;

                if (item != null)
                {
                    return item.SettingValue;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            if (keyname == "fontsetting")
            {
                return "unicode";
            }

            return "";
        }

        public Task<List<NrcModel>> GetNrcTownshipListAsync()
        {
            return database.Table<NrcModel>().ToListAsync();
        }
        /// <summary>
        /// Same insert-or-update pattern, keyed by nrc_id.
        /// </summary>
        public void SaveNrcTownshipListAsync(dynamic item)
        {
            try
            {

                foreach (dynamic row in item)
                {
                    long nrc_id = row.nrc_id;
                    if (database.Table<NrcModel>().Where(i => i.nrc_id == nrc_id).FirstOrDefaultAsync().Result == null)
                    {
                        database.InsertAsync(row).Wait();
                    }
                    else
                    {
                        database.UpdateAsync(row).Wait();

                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        public Task<List<StateModel>> GetStateListAsync()
        {
            return database.Table<StateModel>().ToListAsync();
        }
        /// <summary>
        /// Keyed by the row's stateid.
        /// </summary>
        public void SaveStateListAsync(dynamic item)
        {
            try
            {

                foreach (dynamic row in item)
                {
                    long state_id = row.stateid;
                    if (database.Table<StateModel>().Where(i => i.stateid == state_id).FirstOrDefaultAsync().Result == null)
                    {
                        database.InsertAsync(row).Wait();
                    }
                    else
                    {
                        database.UpdateAsync(row).Wait();

                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        public Task<List<TownshipModel>> GetTownshipListAsync()
        {
            return database.Table<TownshipModel>().ToListAsync();
        }
        /// <summary>
        /// Keyed by the row's townshipid. An exception stops the remaining rows.
        /// </summary>
        public void SaveTownshipListAsync(dynamic item)
        {
            try
            {

                foreach (dynamic row in item)
                {
                    long township_id = row.townshipid;
                    if (database.Table<TownshipModel>().Where(i => i.townshipid == township_id).FirstOrDefaultAsync().Result == null)
                    {
                        database.InsertAsync(row).Wait();
                    }
                    else
                    {
                        database.UpdateAsync(row).Wait();

                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
    }
}
