/*
 * Holds the POS integration settings as one lazily loaded shared instance backed by a JSON file.
 * Reading Instance calls Load when nothing is cached. Load prefers the file under the user's
 * ApplicationData folder and otherwise falls back to the application base directory, creating a
 * file there if none exists. Save writes only to ApplicationData, so saved values win on later
 * loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace CalvoLin.POS.Aldelo {
    public class AldeloSettings {
        static AldeloSettings instance;

        public string RestaurantId { get; set; }
        public string Secret { get; set; }
        public string SecondRestaurantId { get; set; }
        public int EmployeeId { get; set; }
        public int ConvenienceFeeId { get; set; }
        public bool AutoPrintGuestReceipt { get; set; }
        public bool AutoPrintKitchen { get; set; }
        public bool AutoPrintBar { get; set; }
        public bool AutoPrintPackager { get; set; }
        public bool AutoPrintPizza { get; set; }
        public bool ProcessCreditAsAtm { get; set; }
        public bool CloseCreditChecks { get; set; }
        public bool SettleCreditChecks { get; set; }
        public bool UseWebPrices { get; set; }
        public bool UsePosOptionPrices { get; set; }
        public bool Use2015Interface { get; set; }
        public bool SendDeliveryFeeToDeliveryComp { get; set; }
        public bool SendAddressLine2ToDeliveryRemarks { get; set; }

        /// <summary>
        /// Stays null when the JSON omits it, as with the empty object Load creates.
        /// </summary>
        public Dictionary<string, int> PrinterSettings { get; set; }

        public static AldeloSettings Instance {
            get {
                // Load can leave instance null, for example when the file holds only whitespace,
                // so this getter may still return null.
                if (instance == null) {
                    Load();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// If path is rooted, Path.Combine returns it unchanged, so both lookups then use that same
        /// file.
        /// </summary>
        public static void Load(string path = "settings.js")
        {
            var appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), path);
            if (File.Exists(appDataPath)) {
                instance = JsonConvert.DeserializeObject<AldeloSettings>(File.ReadAllText(appDataPath));
                return;
            }

            var directory = AppDomain.CurrentDomain.BaseDirectory;
            if (directory != null)
                path = Path.Combine(directory, path);

            if (!File.Exists(path)) {
                // An empty object deserializes to all defaults: false flags, zero ids and null
                // strings.
                File.WriteAllText(path, "{}");
            }

            var json = File.ReadAllText(path);
            // Whitespace-only content leaves any previously cached instance as it was.
            if (!string.IsNullOrWhiteSpace(json)) {
                instance = JsonConvert.DeserializeObject<AldeloSettings>(json);
            }
        }

        public void Save(string path = "settings.js") {

            // Saves go to ApplicationData even when the settings were loaded from the base
            // directory.
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), path);
            var json = JsonConvert.SerializeObject(this);
            File.WriteAllText(path, json);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
