/*
 * Gathers data from a POSitouch system and pushes it through one shared PosMenuUploader.
 * UpdatePosData runs the export tool to write a timestamped menu XML and prunes old XML files. It
 * then uploads either the quick-menu file or the menu tables as JSON, and finally users, printers
 * and tables. UpdatePosMenu is a separate path that reads the items from a given menu file and
 * uploads them. RestaurantId, Secret and Settings must be set before either method runs.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using CalvoLin.Core;

using Newtonsoft.Json;

using NLog;

#endregion

namespace CalvoLin.POS.POSitouch
{
    public class PositouchDataUpdater : IDataUpdater
    {
        public string RestaurantId { get; set; }
        public string Secret { get; set; }

        public PositouchSettings Settings { get; set; }

        public PositouchDataUpdater()
        {
        }

        public void UpdatePosMenu(string menuPath, bool moveToProcessedFolder)
        {
            var p = new POS(Settings);
            var results = p.GetMenuItems(menuPath, moveToProcessedFolder);

            // Credentials are copied into the uploader on every call, so new RestaurantId or
            // Secret values apply to the next upload.
            menuUploader.RestaurantId = this.RestaurantId;
            menuUploader.SecretKey = this.Secret;
            menuUploader.UploadPosMenuWithTimeout(results);
        }

        public void UpdatePosData()
        {
            // Export errors are logged inside ExportPosiMenu and never reach here, so the upload
            // goes on with whatever files exist.
            ExportPosiMenu();

            menuUploader.RestaurantId = this.RestaurantId;
            menuUploader.SecretKey = this.Secret;
            // Quick-menu mode needs both the flag and a non-blank path; otherwise the menu tables
            // are read through POS and uploaded as JSON.
            if (Settings.IsQuickMenu && !string.IsNullOrWhiteSpace(Settings.QuickMenuPath))
            {
                logger.Trace("Uploading QuickMenu File: " + Settings.QuickMenuPath);
                menuUploader.UploadUnprocessedMenuFileToS3(Settings.QuickMenuPath);
            }
            else
            {
                UploadMenuData();
            }

            var p = new POS(Settings);
            var posUsers = p.GetUsers().ToList();
            // Each list is uploaded under its own key only when it has entries; exceptions from
            // these calls propagate to the caller.
            if (posUsers != null && posUsers.Any()) menuUploader.UploadDataWithTimeout("posemployees", posUsers);

            var posPrinters = p.GetPrinters().ToList();
            if (posPrinters != null && posPrinters.Any()) menuUploader.UploadDataWithTimeout("posprinters", posPrinters);

            var posTables = p.GetTables().ToList();
            if (posTables != null && posTables.Any()) menuUploader.UploadDataWithTimeout("postables", posTables);
        }

        private void ExportPosiMenu()
        {
            try
            {
                if (CalvoLin.POS.Settings.Instance == null || string.IsNullOrWhiteSpace(CalvoLin.POS.Settings.Instance.MenuPath))
                    return;

                // Month, day, hour and minute are not zero-padded, so month 1 day 12 and month 11
                // day 2 both give "112" in the name.
                var newName = string.Format("automenu-{0}{1}{2}-{3}-{4}.xml", DateTime.Now.Year, DateTime.Now.Month,
                    DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);
                string newPath = Path.Combine(CalvoLin.POS.Settings.Instance.MenuPath, newName);

                var proc = new Process();
                proc.StartInfo.WorkingDirectory = "C:\\SC\\";
                proc.StartInfo.FileName = "INDATXML.EXE";
                proc.StartInfo.Arguments = "-menu -o \"" + newPath + "\"";
                proc.Start();
                // Waits at most 30 seconds for the export tool, then kills it if it is still
                // running, so the update cannot hang on it.
                proc.WaitForExit(30000);

                if (!proc.HasExited)
                    proc.Kill();

                proc.Close();
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error exporting the POSitouch menu", ex);
            }

            try
            {
                // Reached only when MenuPath is set, because the early return above leaves the
                // whole method. Deletes XML files created more than three days ago and ignores any
                // error.
                Directory.GetFiles(CalvoLin.POS.Settings.Instance.MenuPath, "*.xml").Select(f => new FileInfo(f)).Where(f => f.CreationTime < DateTime.Now.AddDays(-3d)).ToList().ForEach(f => f.Delete());
            }
            catch (Exception)
            {
            }

            try
            {
                var cleanup = Path.Combine(CalvoLin.POS.Settings.Instance.MenuPath, "Processed");
                // Same three-day pruning for the Processed subfolder; a missing folder throws and
                // is ignored.
                Directory.GetFiles(cleanup, "*.xml").Select(f => new FileInfo(f)).Where(f => f.CreationTime < DateTime.Now.AddDays(-3d)).ToList().ForEach(f => f.Delete());
            }
            catch (Exception)
            {
            }
        }

        private void UploadMenuData()
        {
            var p = new POS(Settings);
            // A null result uploads nothing and logs nothing.
            var posData = p.getMenuData();

            if (posData != null)
                menuUploader.UploadUnprocessedMenuDataToS3(JsonConvert.SerializeObject(posData));
        }

        PosMenuUploader menuUploader = new PosMenuUploader();

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }

    public class PositouchSettings
    {
        public string print_devices { get; set; }

        /// <summary>
        /// Parses print_devices again on each enumeration: blank input gives no items, and entries
        /// that are not integers are skipped, so "3, x,,5" yields 3 and 5.
        /// </summary>
        public IEnumerable<int> PrintDevices
        {
            get
            {
                if (string.IsNullOrWhiteSpace(print_devices)) yield break;

                var printerStrings = print_devices.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);

                foreach (var p in printerStrings)
                {
                    var printerNum = 0;
                    if (!int.TryParse(p.Trim(), out printerNum))
                    {
                        continue;
                    }

                    yield return printerNum;
                }
            }
        }

        /// <summary>
        /// The raw settings can only be written; readers use IsQuickMenu and QuickMenuPath.
        /// </summary>
        public bool is_quickmenu { private get; set; }
        public bool IsQuickMenu
        {
            get { return is_quickmenu; }
        }

        public string quickmenu_path { private get; set; }
        public string QuickMenuPath
        {
            get { return quickmenu_path; }
        }
    }

    public class PositouchData
    {
        public IList<IDictionary<string, string>> oscreens { get; set; }
        public IList<IDictionary<string, string>> menus { get; set; }
        public IList<IDictionary<string, string>> cells { get; set; }
        public IList<IDictionary<string, string>> optgrp { get; set; }
        public IList<IDictionary<string, string>> optgrmem { get; set; }
        public IList<IDictionary<string, string>> mscreens { get; set; }
    }
}
