/*
 * Keeps the program's settings as one shared, lazily loaded object that is read from and written
 * to a JSON file in the application's base directory. Each setter stores its value and raises
 * PropertyChanged, also for derived properties such as IsPrinterEnabled and IsFilePosType. Load
 * deserializes the file and asks the web service for the POS type once both RestaurantId and
 * Secret are known. It then indexes the extra restaurants by id and, when no DeviceId exists yet,
 * assigns one and writes the file back. GetSecret picks a restaurant's own secret or falls back to
 * the main one, and Save writes all serialized properties back to the file.
 */
namespace CalvoLin.POS
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Threading;
    using Newtonsoft.Json;
    using CalvoLin.Core;

    public class Settings : INotifyPropertyChanged
    {
        private string printerName;
        public string PrinterName
        {
            get
            {
                return this.printerName;
            }

            set
            {
                this.printerName = value;
                this.OnPropertyChanged("PrinterName");
                // Raised as well because IsPrinterEnabled is computed from this name.
                this.OnPropertyChanged("IsPrinterEnabled");
            }
        }

        private string secondPrinterName;
        public string SecondPrinterName
        {
            get
            {
                return this.secondPrinterName;
            }

            set
            {
                this.secondPrinterName = value;
                this.OnPropertyChanged("SecondPrinterName");
                this.OnPropertyChanged("IsPrinterEnabled");
            }
        }

        private bool textModePrint = false;
        public bool TextModePrint
        {
            get
            {
                return this.textModePrint;
            }

            set
            {
                this.textModePrint = value;
                this.OnPropertyChanged("TextModePrint");
            }
        }

        private bool secondTextModePrint = false;
        public bool SecondTextModePrint
        {
            get
            {
                return this.secondTextModePrint;
            }

            set
            {
                this.secondTextModePrint = value;
                this.OnPropertyChanged("SecondTextModePrint");
            }
        }

        private string firstHeaderCommands = null;
        public string FirstHeaderCommands
        {
            get
            {
                return this.firstHeaderCommands;
            }

            set
            {
                this.firstHeaderCommands = value;
                this.OnPropertyChanged("FirstHeaderCommands");
            }
        }

        private string secondHeaderCommands = null;
        public string SecondHeaderCommands
        {
            get
            {
                return this.secondHeaderCommands;
            }

            set
            {
                this.secondHeaderCommands = value;
                this.OnPropertyChanged("SecondHeaderCommands");
            }
        }

        private string firstFooterCommands = null;
        public string FirstFooterCommands
        {
            get
            {
                return this.firstFooterCommands;
            }

            set
            {
                this.firstFooterCommands = value;
                this.OnPropertyChanged("FirstFooterCommands");
            }
        }

        private string secondFooterCommands = null;
        public string SecondFooterCommands
        {
            get
            {
                return this.secondFooterCommands;
            }

            set
            {
                this.secondFooterCommands = value;
                this.OnPropertyChanged("SecondFooterCommands");
            }
        }

        private string serialPrinterPort1 = null;
        public string SerialPrinterPort1
        {
            get
            {
                return this.serialPrinterPort1;
            }

            set
            {
                this.serialPrinterPort1 = value;
                this.OnPropertyChanged("SerialPrinterPort1");
            }
        }

        private string serialPrinterPort2 = null;
        public string SerialPrinterPort2
        {
            get
            {
                return this.serialPrinterPort2;
            }

            set
            {
                this.serialPrinterPort2 = value;
                this.OnPropertyChanged("SerialPrinterPort2");
            }
        }

        private string serialPrinterPort3 = null;
        public string SerialPrinterPort3
        {
            get
            {
                return this.serialPrinterPort3;
            }

            set
            {
                this.serialPrinterPort3 = value;
                this.OnPropertyChanged("SerialPrinterPort3");
            }
        }

        private int copies = 1;
        public int Copies
        {
            get
            {
                return this.copies;
            }

            set
            {
                this.copies = value;
                this.OnPropertyChanged("Copies");
            }
        }

        private int fontSize = 12;
        public int FontSize
        {
            get
            {
                return this.fontSize;
            }

            set
            {
                this.fontSize = value;
                this.OnPropertyChanged("FontSize");
            }
        }

        /// <summary>
        /// Margins, FontSize and Copies are stored exactly as given; no setter here checks or
        /// clamps the range.
        /// </summary>
        private int leftMargin = 48;
        public int LeftMargin
        {
            get
            {
                return this.leftMargin;
            }

            set
            {
                this.leftMargin = value;
                this.OnPropertyChanged("LeftMargin");
            }
        }

        private int rightMargin = 48;
        public int RightMargin
        {
            get
            {
                return this.rightMargin;
            }

            set
            {
                this.rightMargin = value;
                this.OnPropertyChanged("RightMargin");
            }
        }

        private int topMargin = 24;
        public int TopMargin
        {
            get
            {
                return this.topMargin;
            }

            set
            {
                this.topMargin = value;
                this.OnPropertyChanged("TopMargin");
            }
        }

        private int bottomMargin = 48;
        public int BottomMargin
        {
            get
            {
                return this.bottomMargin;
            }

            set
            {
                this.bottomMargin = value;
                this.OnPropertyChanged("BottomMargin");
            }
        }

        public bool IsPrinterEnabled
        {
            get
            {
                // True when at least one of the five printer targets (two named printers, three
                // serial ports) holds non-blank text; for example, setting only SerialPrinterPort2
                // makes it true.
                return !(string.IsNullOrWhiteSpace(this.printerName) && string.IsNullOrWhiteSpace(this.secondPrinterName) && string.IsNullOrWhiteSpace(this.serialPrinterPort1) && string.IsNullOrWhiteSpace(this.serialPrinterPort2) && string.IsNullOrWhiteSpace(this.serialPrinterPort3));
            }
        }

        private string posType;
        public string PosType
        {
            get
            {
                return this.posType;
            }

            set
            {
                this.posType = value;
                this.OnPropertyChanged("PosType");
                // IsFilePosType is raised too, because it is derived from PosType.
                this.OnPropertyChanged("IsFilePosType");
            }
        }

        private string deviceId;
        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }

            set
            {
                this.deviceId = value;
                this.OnPropertyChanged("DeviceId");
            }
        }

        private string restaurantId;
        public string RestaurantId
        {
            get
            {
                return this.restaurantId;
            }

            set
            {
                this.restaurantId = value;
                // Assigning RestaurantId asks the service for the POS type at once, which can
                // block this thread for up to 50 attempts with 500 ms pauses. While Secret is
                // still blank, as can happen while JSON is being read, or the service can't be
                // reached, the lookup returns null and PosType keeps its value.
                string type = this.GetPosType();
                if (type != null)
                    this.PosType = type;
                // Raised after the lookup, so listeners are notified of a new PosType before
                // RestaurantId.
                this.OnPropertyChanged("RestaurantId");
            }
        }

        private string secondRestaurantId;
        public string SecondRestaurantId
        {
            get
            {
                return this.secondRestaurantId;
            }

            set
            {
                this.secondRestaurantId = value;
                this.OnPropertyChanged("SecondRestaurantId");
            }
        }

        /// <summary>
        /// Starts as an empty collection, so a file without this key still gives a non-null list;
        /// an explicit JSON null replaces it with null, which Load then swaps for an empty
        /// collection.
        /// </summary>
        private ObservableCollection<AdditionalRestaurantSettings> additionalRestaurantSettings = new ObservableCollection<AdditionalRestaurantSettings>();
        public ObservableCollection<AdditionalRestaurantSettings> AdditionalRestaurantSettings
        {
            get
            {
                return this.additionalRestaurantSettings;
            }

            // Replacing the collection does not rebuild AdditionalRestaurantSettingsMap.
            set
            {
                this.additionalRestaurantSettings = value;
                this.OnPropertyChanged("AdditionalRestaurantSettings");
            }

        }

        private string secret;
        public string Secret
        {
            get
            {
                return this.secret;
            }

            set
            {
                this.secret = value;
                this.OnPropertyChanged("Secret");
            }
        }

        private string ordersPath;
        public string OrdersPath
        {
            get
            {
                return this.ordersPath;
            }

            set
            {
                this.ordersPath = value;
                this.OnPropertyChanged("OrdersPath");
            }
        }

        private string menuPath;
        public string MenuPath
        {
            get
            {
                return this.menuPath;
            }

            set
            {
                this.menuPath = value;
                this.OnPropertyChanged("MenuPath");
            }
        }

        private string confirmPath;
        public string ConfirmPath
        {
            get
            {
                return this.confirmPath;
            }

            set
            {
                this.confirmPath = value;
                this.OnPropertyChanged("ConfirmPath");
            }
        }
        private bool disableAutoUpdates;
        public bool DisableAutoUpdates
        {
            get
            {
                return this.disableAutoUpdates;
            }

            set
            {
                this.disableAutoUpdates = value;
                this.OnPropertyChanged("DisableAutoUpdates");
            }
        }

        /// <summary>
        /// Reads the fields from Settings.Instance rather than from this object, while
        /// IsFilePosType is checked on this object; file-based POS types also require OrdersPath
        /// besides RestaurantId and Secret.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (IsFilePosType)
                {
                    return !string.IsNullOrWhiteSpace(Settings.Instance.RestaurantId) && !string.IsNullOrWhiteSpace(Settings.Instance.Secret) && !string.IsNullOrWhiteSpace(Settings.Instance.OrdersPath);
                }

                return !string.IsNullOrWhiteSpace(Settings.Instance.RestaurantId) && !string.IsNullOrWhiteSpace(Settings.Instance.Secret);
            }
        }

        public bool IsFilePosType
        {
            // Compares the exact, case-sensitive text that the service returned, so "Focus" or a
            // value with a trailing newline does not match.
            get { return this.PosType == "focus" || this.PosType == "positouch"; }
        }

        public bool IsConfirmPosType
        {
            get { return this.PosType == "positouch"; }
        }

        /// <summary>
        /// Built only by Load, from the collection as it stood at that moment, and left out of the
        /// JSON; it stays null until Load runs and does not follow later edits to
        /// AdditionalRestaurantSettings.
        /// </summary>
        private Dictionary<string, AdditionalRestaurantSettings> additionalRestaurantSettingsMap;
        [JsonIgnore]
        public Dictionary<string, AdditionalRestaurantSettings> AdditionalRestaurantSettingsMap
        {
            get { return this.additionalRestaurantSettingsMap; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static Settings instance;
        /// <summary>
        /// The first access loads the default file; if the JSON deserializes to null, instance
        /// stays null and every later access loads again.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    Load();
                }
                return instance;
            }
        }

        /// <summary>
        /// Replaces the shared instance with the file's contents, with the path resolved against
        /// the application's base directory; a missing or blank file is first written as {} so that
        /// deserialization yields the defaults.
        /// </summary>
        public static void Load(string path = "settings.js")
        {
            string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (currentDirectory != null)
                path = Path.Combine(currentDirectory, path);

            // Create the settings file if it does not exist.
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "{}");
            }

            string json = File.ReadAllText(path);

            // If the settings file is empty, write a new one.
            if (string.IsNullOrWhiteSpace(json))
            {
                File.WriteAllText(path, "{}");
                json = "{}";
            }

            // Properties are assigned in the order their keys appear in the JSON, so the
            // RestaurantId setter may already have tried a lookup before Secret was set.
            instance = JsonConvert.DeserializeObject<Settings>(json);

            if (instance != null)
            {
                // Repeated here because both RestaurantId and Secret are set by now, whatever
                // their order in the file; a null result keeps any PosType that was saved in the
                // file.
                string type = instance.GetPosType();
                if (type != null)
                    instance.PosType = type;

                if (instance.AdditionalRestaurantSettings != null)
                {
                    instance.additionalRestaurantSettingsMap = new Dictionary<string, AdditionalRestaurantSettings>();
                    foreach (var additionalRestaurantSettings in instance.AdditionalRestaurantSettings)
                    {
                        // Entries with a null RestaurantId are skipped. Of entries with the same
                        // RestaurantId, the last one is kept in the map.
                        if (additionalRestaurantSettings.RestaurantId != null)
                            instance.additionalRestaurantSettingsMap[additionalRestaurantSettings.RestaurantId] = additionalRestaurantSettings;
                    }
                }
                else
                {
                    instance.AdditionalRestaurantSettings = new ObservableCollection<AdditionalRestaurantSettings>();
                }

                // A DeviceId is created only once: the new GUID is written back along with all
                // other serialized properties, so later loads find it and keep it.
                if (string.IsNullOrWhiteSpace(instance.DeviceId))
                {
                    instance.DeviceId = Guid.NewGuid().ToString();
                    json = JsonConvert.SerializeObject(instance);
                    File.WriteAllText(path, json);
                }
            }
        }

        /// <summary>
        /// Returns the service's response body as the POS type, or null when RestaurantId or Secret
        /// is blank, the service refuses the request, or every attempt fails.
        /// </summary>
        private string GetPosType()
        {
            if (string.IsNullOrWhiteSpace(this.RestaurantId) || string.IsNullOrWhiteSpace(this.Secret))
                return null;

            // Up to 50 attempts 500 ms apart take about 25 seconds plus request time when the
            // service cannot be reached. Only WebException is retried, and not a rejection (4xx),
            // which gives null at once; any other exception propagates to the caller.
            for (int i = 0; i < 50; i++)
            {
                using (WebClient client = new WebClient())
                {
                    try
                    {
                        // A new WebClient is made for each attempt, and the body is returned
                        // as-is, with no trimming and no check against the known type names.
                        return client.DownloadString(SecurityHelper.GetUrlBase() + "admin/api/pos/type/" + this.RestaurantId + "?secret=" + this.Secret);
                    }
                    catch (WebException ex)
                    {
                        var response = ex.Response as HttpWebResponse;
                        // Any status under 500, for example 404 or 401, ends the lookup at once;
                        // 5xx responses and failures without a response, such as timeouts, go on
                        // to the pause and the next attempt.
                        if (response != null && (int)response.StatusCode < 500)
                            return null;
                        Thread.Sleep(500);
                    }
                }
            }

            return null; // could not download the POS type
        }

        /// <summary>
        /// Writes all serialized properties, including the fetched PosType and the extra
        /// restaurants, over the file in the base directory; the map is left out because of
        /// JsonIgnore.
        /// </summary>
        public void Save(string path = "settings.js")
        {
            string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (currentDirectory != null)
                path = Path.Combine(currentDirectory, path);

            string json = JsonConvert.SerializeObject(this);
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// Prefers the extra restaurant's own Secret when the map has an entry with non-blank text;
        /// otherwise, for example with an unknown id or an entry whose Secret is " ", it returns
        /// the main Secret. restaurantId must not be null while the map exists, because Dictionary
        /// lookups throw ArgumentNullException on a null key.
        /// </summary>
        public string GetSecret(string restaurantId)
        {
            if (AdditionalRestaurantSettingsMap != null && AdditionalRestaurantSettingsMap.ContainsKey(restaurantId)
                && !string.IsNullOrWhiteSpace(additionalRestaurantSettingsMap[restaurantId].Secret))
            {
                return additionalRestaurantSettingsMap[restaurantId].Secret;
            }

            return this.Secret;
        }
    }
}
