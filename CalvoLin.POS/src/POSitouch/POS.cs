/*
 * Reads a POSitouch point-of-sale installation's dBASE tables, its table layout text file and an
 * exported XML menu, and turns them into menu categories, screen cells, printers, revenue centres,
 * tables, tender types and users. Every DBF query goes through GetDataSetRows. It copies the
 * source file to a short random name under C:\Temp, queries that copy over OLE DB, and on a
 * provider error rewrites the copy with RepairDbf and queries once more. GetMenuItems merges XML
 * items with cells from GetScreenCells and groups them by a name built from the major and minor
 * category tables. getMenuData dumps six screen tables as column-to-text dictionaries.
 */
using NLog;
using CalvoLin.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Xml;

namespace CalvoLin.POS.POSitouch
{
    class POS
    {
        /// <summary>
        /// Layout file read by GetTables; each line with exactly three comma-separated fields
        /// becomes one table.
        /// </summary>
        const string tableDatPath = @"C:\TLayout\table2.dat";
        /// <summary>
        /// Temp paths are built by plain concatenation (tempPath + tempFile), so the trailing
        /// backslash is required, and the folder must match the Data Source in the connection
        /// strings.
        /// </summary>
        const string tempPath = @"C:\Temp\";

        private PositouchSettings _options;
        static private Logger logger = LogManager.GetCurrentClassLogger();

        internal POS(PositouchSettings options)
        {
            _options = options;
        }


        /// <summary>
        /// The query must contain a {0} placeholder, which is replaced with the temp copy's file
        /// name. Only the first result table's rows are returned. A missing source file or a failed
        /// copy yields an empty row collection rather than null, so callers can always enumerate
        /// the result.
        /// </summary>
        private DataRowCollection GetDataSetRows(string query, string fileName, string filePath = @"C:\DBF\")
        {

            DataSet ds = new DataSet();

            var oldFile = Path.Combine(filePath, fileName);

            if (!File.Exists(oldFile))
            {
                ds.Tables.Add();
                return ds.Tables[0].Rows;
            }

            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            // Takes the first 8 of the 32 hex digits of a new GUID. Querying this copy leaves the
            // source file untouched, even when RepairDbf has to rewrite it.
            var tempFile = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 8) + ".dbf";

            // For example, "select CODE, NAME from {0}" becomes "select CODE, NAME from
            // 1a2b3c4d.dbf".
            query = string.Format(query, tempFile);

            if (File.Exists(tempPath + tempFile))
                File.Delete(tempPath + tempFile);

            try
            {
                // If the copy throws, for example because the source is locked, the method returns
                // empty rows and nothing is logged.
                File.Copy(oldFile, tempPath + tempFile);
            }
            catch (Exception)
            {
                ds.Tables.Add();
                return ds.Tables[0].Rows;
            }


            // The ACE provider is used on a 64-bit OS and Jet otherwise. Data Source is a folder,
            // so each .dbf file in C:\Temp is addressed as a table by its file name.
            var connectionString = Environment.Is64BitOperatingSystem ?
@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source='C:\Temp\';Extended Properties=dBASE IV;User ID=;Password=;"
: @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source='C:\Temp\';Extended Properties=dBASE IV;User ID=;Password=;";

            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {

                conn.Open();

                try
                {
                    using (OleDbDataAdapter oda = new OleDbDataAdapter(query, conn))
                    {
                        oda.Fill(ds);
                    }
                }
                catch (OleDbException oe)
                {
                    // The temp copy is repaired and the query is run exactly once more. A second
                    // OleDbException is not caught here and propagates to the caller.
                    logger.ErrorException("Error trying to fill data set from DBF. Attempting DBF repair.", oe);
                    RepairDbf(tempPath + tempFile);
                    // Clears any tables or rows the failed first Fill may have left before
                    // refilling.
                    ds.Reset();
                    using (OleDbDataAdapter oda = new OleDbDataAdapter(query, conn))
                    {
                        oda.Fill(ds);
                    }

                }

                conn.Close();

            }

            // Guarantees that Tables[0] exists even when Fill produced no table.
            if (ds.Tables.Count == 0) ds.Tables.Add();

            if (File.Exists(tempPath + tempFile))
                File.Delete(tempPath + tempFile);


            return ds.Tables[0].Rows;
        }

        /// <summary>
        /// Rewrites a dBASE file in place, keeping the header and only those records whose first
        /// byte is a space or an asterisk, then corrects the record count. The untouched original
        /// is first saved as dbfPath + ".bkp". File.Copy throws if that backup already exists.
        /// </summary>
        private void RepairDbf(string dbfPath)
        {
            string tempFile = dbfPath + ".bkp";
            if (!File.Exists(dbfPath))
            {
                logger.Debug(string.Format("Could not repair DBF -- file '{0}' not found", dbfPath));
                return;
            }

            File.Copy(dbfPath, tempFile);

            using (BinaryReader reader = new BinaryReader(File.OpenRead(tempFile)))
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create(dbfPath)))
                {
                    long totalBytes = reader.BaseStream.Length;

                    // In the dBASE header, the record count is a 4-byte integer at offset 4,
                    // followed by the header length and the record length as 2-byte integers at
                    // offsets 8 and 10.
                    reader.BaseStream.Position = 4;
                    int records = reader.ReadInt32();                       //4 bytes
                    short header = reader.ReadInt16();                      //2 bytes
                    short recordSize = reader.ReadInt16();                  //2 bytes
                    logger.Debug(
                        $"Header Info\n" +
                        $"  Number of records: {records}\n" +
                        $"  Header byte length: {header}\n" +
                        $"  Record byte length: {recordSize}\n");

                    //Read file header and write to output file;
                    reader.BaseStream.Position = 0;
                    // The whole header, field descriptors included, is copied unchanged, so the
                    // output keeps the same layout and the records that follow it line up.
                    byte[] headerBytes = reader.ReadBytes(header);
                    writer.Write(headerBytes);


                    int validRecords = 0;
                    int corruptedRecords = 0;

                    // Start the outer loop of reading a row and testing/writing it
                    while (reader.BaseStream.Position + recordSize <= totalBytes)
                    {
                        // Only whole records are read, so any trailing partial record or
                        // end-of-file byte is dropped. Example: header 129, record size 50, file
                        // 1130 bytes gives 20 records (129 + 1000 = 1129), and the last byte is
                        // not copied.
                        byte[] record = reader.ReadBytes(recordSize);

                        // Check if the first byte is either 20h, or 2Ah
                        if ((record[0] == 0x20 || record[0] == 0x2A))
                        {
                            // In dBASE, 0x20 marks an active record and 0x2A a deleted one; both
                            // are kept. Any other flag byte counts as corrupted and is left out.
                            writer.Write(record);
                            validRecords++;
                        }
                        else
                        {
                            corruptedRecords++;
                        }
                    }


                    // Update record count in file and print exit message
                    writer.BaseStream.Position = 4;
                    // Write(int) puts 4 bytes back at offset 4, replacing the original count with
                    // the number of records kept; the header length field is not changed.
                    writer.Write(validRecords);

                    logger.Debug($"{validRecords + corruptedRecords} total records processed ({validRecords} valid, {corruptedRecords} corrupted)");


                }
            }
        }

        /// <summary>
        /// Returns null when the XML file is missing. Otherwise, every unexpired XML item goes into
        /// both the items and modifiers of its category, non-modifier screen cells are added to
        /// items, and modifier cells are added to modifiers.
        /// </summary>
        public List<PosMenuCategory> GetMenuItems(string path, bool moveToProcessedFolder)
        {

            List<PosMenuCategory> categories = new List<PosMenuCategory>();

            if (!File.Exists(path))
                return null;

            XmlDocument xmlDoc = new XmlDocument();
            // A declaration is prepended, so the file is expected to hold only the element
            // content; a second declaration inside it would make LoadXml throw.
            xmlDoc.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?>" + File.ReadAllText(path));

            if (moveToProcessedFolder)
            {
                /*******************************
                Move IndataDbf.xml to Processed
                *******************************/
                var directoryName = Path.GetDirectoryName(path);
                var processedDirectory = Path.Combine(directoryName, "Processed");

                if (!Directory.Exists(processedDirectory))
                    Directory.CreateDirectory(processedDirectory);


                var moveDestination = Path.Combine(directoryName, "Processed", Path.GetFileName(path));

                int moveCount = 1;
                // If "IndataDbf.xml" already exists in Processed, the next name is "IndataDbf
                // (1).xml". Because each suffix is appended to the previous candidate, the one
                // after that is "IndataDbf (1) (2).xml".
                while (File.Exists(moveDestination))
                {
                    string tempFileName = Path.GetFileNameWithoutExtension(moveDestination);
                    string extension = Path.GetExtension(moveDestination);
                    moveDestination = Path.Combine(directoryName, "Processed", $"{tempFileName} ({moveCount++}){extension}");
                }

                // The text was already loaded into xmlDoc, so moving the file does not affect the
                // parsing below.
                File.Move(path, moveDestination);
            }

            // Both name tables are loaded once and reused for every category lookup. A missing
            // file gives empty rows, which makes the category names blank.
            var majorItems = GetDataSetRows("select CODE, NAME from {0}", "NAMEMAJ.DBF");
            var minorItems = GetDataSetRows("select CODE, NAME, MAJOR_NUM from {0}", "NAMEMIN.DBF", @"C:\DBF\");

            // The root element must be named IndataDbf, with MenuItem children.
            var nodeList = xmlDoc.SelectSingleNode("IndataDbf").SelectNodes("MenuItem");
            foreach (XmlNode node in nodeList)
            {
                var id = GetInnerText(node.SelectSingleNode("ItemNumber"));
                var name = GetInnerText(node.SelectSingleNode("Description"));
                var endDate = GetInnerText(node.SelectSingleNode("EndDate"));
                var price1 = GetInnerText(node.SelectSingleNode("Price1"));
                var price2 = GetInnerText(node.SelectSingleNode("Price2"));
                var majorCategory = GetInnerText(node.SelectSingleNode("MajorCategory"));
                var minorCategory = GetInnerText(node.SelectSingleNode("MinorCategory"));

                DateTime dt;
                // An item is dropped only when its end date parses and falls before today. Empty,
                // "00/00/0000", "00/00/2000" and unparseable dates all keep the item.
                if (endDate != string.Empty && endDate != "00/00/0000" && endDate != "00/00/2000" && DateTime.TryParse(endDate, out dt) && dt < DateTime.Today)
                {
                }
                else
                {
                    // Prices are kept as the raw text from the XML.
                    PosItem item = new PosItem()
                    {
                        id = id,
                        name = name,
                        price = price1,
                        p2 = price2,
                        major_category = majorCategory,
                        minor_category = minorCategory,
                    };

                    var category = GetCategory(categories, majorItems, minorItems, item);

                    category.items.Add(item);
                    category.modifiers.Add(item);


                }
            }

            try
            {
                // GetScreenCells is lazy, so errors while reading the DBF surface inside this
                // loop. Cells added before an exception stay in their categories, and the XML
                // items are kept.
                foreach (var cell in GetScreenCells(false))
                {
                    var category = GetCategory(categories, majorItems, minorItems, cell);
                    category.items.Add(cell);
                }

            }
            catch (Exception ex)
            {
                logger.ErrorException("Error getting item screen/cell data.  Check C:\\SC\\CELLS.DBF; re-running Scr2Dbf may help.", ex);
            }


            try
            {
                foreach (var cell in GetScreenCells(true))
                {
                    var category = GetCategory(categories, majorItems, minorItems, cell);
                    category.modifiers.Add(cell);

                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error getting modifier screen/cell data.  Check C:\\SC\\CELLS.DBF; re-running Scr2Dbf may help.", ex);
            }





            return categories;

        }

        /// <summary>
        /// Finds a category by exact name match, or creates and appends one with empty lists.
        /// </summary>
        private static PosMenuCategory GetCategory(List<PosMenuCategory> categories, DataRowCollection majorCategoryRows, DataRowCollection minorCategoryRows, PosItem posItem)
        {
            string categoryName = GetCategoryName(majorCategoryRows, minorCategoryRows, posItem);

            var category = categories.FirstOrDefault(c => c.name == categoryName);

            if (category == null)
            {
                category = new PosMenuCategory()
                {
                    items = new List<PosItem>(),
                    modifiers = new List<PosItem>(),
                    name = categoryName
                };
                categories.Add(category);
            }

            return category;
        }

        /// <summary>
        /// Uses the first matching row in each table, and a minor category matches only within its
        /// own major category. Example: major "3" named FOOD and minor "2" under major 3 named
        /// SALADS give "FOOD SALADS". With no match at all the name is " ", so every unmatched item
        /// shares one category.
        /// </summary>
        private static string GetCategoryName(DataRowCollection majorCategoryRows, DataRowCollection minorCategoryRows, PosItem posItem)
        {
            //make sure this continues to work for manually added items
            var majorName = string.Empty;
            foreach (DataRow row in majorCategoryRows)
            {
                if (row["CODE"].ToString() == posItem.major_category)
                {
                    majorName = row["NAME"].ToString();
                    break;
                }
            }

            var minorName = string.Empty;
            foreach (DataRow row in minorCategoryRows)
            {
                if (row["CODE"].ToString() == posItem.minor_category && row["MAJOR_NUM"].ToString() == posItem.major_category)
                {
                    minorName = row["NAME"].ToString();
                    break;
                }
            }


            return majorName + " " + minorName;
        }

        /// <summary>
        /// Yields nothing when CELLS.DBF is missing. Cell types 9 and 27 are always skipped; the
        /// item view also drops type 4, and the modifier view drops types 1, 6 and 7. Cells are
        /// read lazily as the caller enumerates.
        /// </summary>
        public IEnumerable<PosItem> GetScreenCells(bool modsOnly)
        {
            if (!File.Exists(@"C:\SC\CELLS.DBF"))
                yield break;

            foreach (DataRow row in GetDataSetRows("select SCREEN_NUM, CELL_NUM, CELL_TYPE, PREP_CAT, PRICE_1, PRICE_2, MAJ_CAT, MIN_CAT, INV_NUM, CELL_NAME from {0}", "CELLS.DBF", @"C:\SC"))
            {

                var cellType = row["CELL_TYPE"].ToString();

                if (cellType == "9" || cellType == "27")
                    continue;

                if (!modsOnly && cellType == "4") //4 => Prep Button
                {
                    continue;
                }


                if (modsOnly && (cellType == "1" || cellType == "6" || cellType == "7"))
                {
                    continue;
                }

                yield return new PosItem()
                {
                    id = $"{row["SCREEN_NUM"].ToString()},{row["CELL_NUM"].ToString()}",
                    name = $"{row["CELL_NAME"].ToString()}, Type: {cellType}",
                    price = Math.Round((Convert.ToInt32(row["PRICE_1"]) / 100d), 2).ToString(),
                    p2 = Math.Round((Convert.ToInt32(row["PRICE_2"]) / 100d), 2).ToString(),
                    major_category = row["MAJ_CAT"].ToString(),
                    minor_category = row["MIN_CAT"].ToString()
                };
            }
        }

        /// <summary>
        /// Reads the six screen tables in dictionary order and returns null as soon as any file is
        /// missing. Each row becomes a dictionary mapping column names to text.
        /// </summary>
        public PositouchData getMenuData()
        {

            IDictionary<string, IList<string>> menuTables = new Dictionary<string, IList<string>>();

            menuTables.Add("oscreens", new List<string>
            { "SCR_NUM", "TITLE", "DAY_OF_WK", "NO_COLS" });

            menuTables.Add("menus", new List<string>
            { "MENU_NUM","MENU_TITLE", "CONT_MENU", "TAX_CODE" });

            menuTables.Add("cells", new List<string>
            { "SCREEN_NUM", "CELL_NUM", "CELL_TYPE", "PREP_CAT", "PRICE_1", "PRICE_2", "PRICE_3", "MAJ_CAT", "MIN_CAT", "INV_NUM", "CELL_NAME", "PREP_SEQ", "TAX_1", "TAX_2", "TAX_3", "TAX_4" });

            menuTables.Add("optgrp", new List<string>
            { "SCRN_NUM", "CELL_NUM","GP_SEQ_NUM", "GRP_TYPE", "GP_SCR_NUM" });

            menuTables.Add("optgrmem", new List<string>
            { "SCRN_NUM", "CELL_NUM","GP_SEQ_NUM", "OPT_SEQ", "OPT_CELL" });

            menuTables.Add("mscreens", new List<string>
            { "MENU_NUM", "SEQ_NO", "SCREEN" });

            PositouchData posData = new PositouchData();

            foreach (KeyValuePair<string,IList<string>> menuTable in menuTables)
            {

                // GetDataSetRows would quietly return no rows for a missing file; this check makes
                // any missing table fail the whole sync instead.
                if (!File.Exists(Path.Combine(@"C:\SC", menuTable.Key + ".dbf")))
                {
                    logger.Error($"File {menuTable.Key} not found for menu sync. Try running scrtodbf.exe to generate the dbf files.");
                    return null;
                }

                IList<IDictionary<string,string>> returnTable = new List<IDictionary<string,string>>();


                // For example, "select MENU_NUM, SEQ_NO, SCREEN from {0}".
                string query = "select " + string.Join(", ", menuTable.Value) + " from {0}";

                foreach (DataRow row in GetDataSetRows(query, menuTable.Key + ".dbf", @"C:\SC"))
                {

                    IDictionary<string,string> newRow = new Dictionary<string,string>();

                    foreach (string columnName in menuTable.Value)
                    {
                        newRow.Add(columnName, row[columnName].ToString());
                    }

                    returnTable.Add(newRow);
                }

                // Each key maps to its own property, so the default branch is not reached with the
                // fixed keys above.
                switch (menuTable.Key)
                {
                    case "oscreens":
                        posData.oscreens = new List<IDictionary<string, string>>(returnTable);
                        break;
                    case "menus":
                        posData.menus = new List<IDictionary<string,string>>(returnTable);
                        break;
                    case "cells":
                        posData.cells = new List<IDictionary<string, string>>(returnTable);
                        break;
                    case "optgrp":
                        posData.optgrp = new List<IDictionary<string, string>>(returnTable);
                        break;
                    case "optgrmem":
                        posData.optgrmem = new List<IDictionary<string, string>>(returnTable);
                        break;
                    case "mscreens":
                        posData.mscreens = new List<IDictionary<string, string>>(returnTable);
                        break;
                    default:
                        logger.Warn("Hit default case while iterating dbf files for menu sync. This should never happen.");
                        break;
                }



            }


            return posData;
        }

        internal IEnumerable<PosNamedItem> GetPrinters()
        {
            foreach (DataRow row in GetDataSetRows("select CODE, NAME from {0}", "NAMEPRTR.DBF", @"C:\DBF\"))
            {
                // Names that start with XML after trimming and upper-casing are skipped.
                if (row["NAME"].ToString().ToUpper().Trim().StartsWith("XML"))
                    continue; //skip virtual receipt printer

                yield return new PosNamedItem()
                {
                    id = row["CODE"].ToString(),
                    name = row["NAME"].ToString()
                };
            }
        }

        internal IEnumerable<PosNamedItem> GetRevenueCenters()
        {
            foreach (DataRow row in GetDataSetRows("select CC, NAME from {0}", "NAMECC.DBF", @"C:\DBF\"))
            {
                // Skips rows whose name is empty or only whitespace.
                if (row["NAME"].ToString().ToUpper().Trim().Length <= 0)
                    continue; //Blank store entry sometimes in namecc.dbf

                yield return new PosNamedItem()
                {
                    id = row["CC"].ToString(),
                    name = row["NAME"].ToString()
                };
            }
        }

        /// <summary>
        /// Yields nothing when the file is missing. For a valid line, both the id and the name are
        /// taken from the second field.
        /// </summary>
        internal IEnumerable<PosNamedItem> GetTables()
        {
            string[] linesArr;
            if (File.Exists(tableDatPath))
            {
                linesArr = File.ReadAllLines(tableDatPath);

                foreach(string line in linesArr)
                {
                    var columns = line.Split(',');
                    if (columns.Length == 3)
                    {
                        yield return new PosNamedItem()
                        {
                            id = columns.GetValue(1).ToString(),
                            name = columns.GetValue(1).ToString()
                        };
                    }
                }
            }
        }

        internal IEnumerable<PosNamedItem> GetTenderTypes()
        {
            // Only tender codes up to 20 are returned, filtered in the query itself.
            foreach (DataRow row in GetDataSetRows("Select STORE, CODE, NAME From {0} Where CODE <= 20", "NAMEPAY.DBF", @"C:\DBF\"))
            {
                yield return new PosNamedItem()
                {
                    id = row["CODE"].ToString(),
                    name = row["NAME"].ToString()
                };
            }
        }

        internal IEnumerable<PosUser> GetUsers()
        {
            foreach (DataRow row in GetDataSetRows("select USER_NBR, NAME_LAST, NAME_FIRST from {0}", "USERS.DBF", @"C:\DBF\"))
            {
                yield return new PosUser()
                {
                    id = row["USER_NBR"].ToString(),
                    first_name = row["NAME_FIRST"].ToString(),
                    last_name = row["NAME_LAST"].ToString()
                };
            }
        }

        /// <summary>
        /// Returns the trimmed text, or an empty string when the element is absent, so missing XML
        /// fields become empty strings.
        /// </summary>
        private string GetInnerText(XmlNode node)
        {
            if (node != null)
                return node.InnerText.Trim();
            return string.Empty;
        }
    }
}
