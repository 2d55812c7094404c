/*
 * Runs a Windows service that takes online orders from per-restaurant order fetchers, passes each
 * to a POS order creator, optionally prints it, and marks it processed. Initialize builds these
 * objects from settings.js: one set for RestaurantId, another for SecondRestaurantId when it is
 * set, and a keyed set for each valid additional restaurant. It also sets up the menu-directory
 * watchers, which upload each new menu file (or, for positouch, feed it to the data updater) and
 * move it into a Processed folder. Timers refresh POS data every three hours, run per-POS frequent
 * work every minute, and check for application updates hourly. All of these handlers run on worker
 * threads and read the same fields, which Initialize replaces on every settings reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using Microsoft.Win32;
using Ordering.Printing;
using CalvoLin.Core;
using CalvoLin.Micros3700;
using CalvoLin.MicrosSimphony;
using CalvoLin.POS;
using CalvoLin.POS.SpeedLine;
using CalvoLin.POS.POSitouch;
using NLog;
using wyDay.Controls;
using Timer = System.Timers.Timer;

namespace CalvoLin.POSService {
  public class OrderingService : ServiceBase {
    private static Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Objects for the primary restaurant (Settings.RestaurantId); the second* fields serve
    /// Settings.SecondRestaurantId and stay null when that setting is blank.
    /// </summary>
    private SqsOrderFetcher fetcher;
    private SqsOrderFetcher secondFetcher;
    private IOrderCreator orderCreator;
    private IDataUpdater dataUpdater;
    private IOrderCreator secondOrderCreator;
    private IDataUpdater secondDataUpdater;
    /// <summary>
    /// Collections for the additional restaurants, keyed by RestaurantId; Initialize fills them and
    /// DestroyServiceObjects swaps them for empty ones.
    /// </summary>
    private List<SqsOrderFetcher> additionalFetchers = new List<SqsOrderFetcher>();
    private Dictionary<string, IOrderCreator> additionalOrderCreators = new Dictionary<string, IOrderCreator>();
    private Dictionary<string, IDataUpdater> additionalDataUpdaters = new Dictionary<string, IDataUpdater>();
    /// <summary>
    /// Watchers for the additional restaurants' menu directories; unlike the dictionaries above,
    /// these are cleared in Initialize, not in DestroyServiceObjects.
    /// </summary>
    private Dictionary<string, FileSystemWatcher> additionalFileSystemWatchers = new Dictionary<string, FileSystemWatcher>();
    /// <summary>
    /// Watches the service's own folder for settings.js edits; menuWatcher gets its path and is
    /// switched on or off in Initialize.
    /// </summary>
    private readonly FileSystemWatcher configWatcher = new FileSystemWatcher();
    private readonly FileSystemWatcher menuWatcher = new FileSystemWatcher();
    private Timer serviceTimer;
    private Timer updateTimer;
    private Timer frequentOperationTimer;
    /// <summary>
    /// Static because CheckForUpdates and auBackend_ReadyToBeInstalled are static and reach it
    /// through this field.
    /// </summary>
    private static AutomaticUpdaterBackend auBackend;
    /// <summary>
    /// Reused on every menu event; RestaurantId and SecretKey are reassigned each time before
    /// uploading.
    /// </summary>
    private PosMenuUploader menuUploader = new PosMenuUploader();
    private PosMenuUploader secondMenuUploader = new PosMenuUploader();
    private IContainer components = null;

    /// <summary>
    /// InitializeComponent must run first so ServiceName is set before OnStart hands it to the
    /// updater backend. The AppDomain handler records unhandled exceptions from any thread; it does
    /// not keep the process running.
    /// </summary>
    public OrderingService() {
      InitializeComponent();
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
      // This cast expects the unhandled object to be an Exception; the null check then guards only
      // against a null payload.
      var ex = (Exception)e.ExceptionObject;
      if (ex != null) {
        logger.FatalException("Uncaught fatal exception from service AppDomain", ex);
        EventLog.WriteEntry("Unhandled fatal exception: " + ex.Message + " Stack Trace: " + ex.StackTrace);
      }
    }

    /// <summary>
    /// Startup order matters: the working directory is fixed before any relative path is used,
    /// updates start before orders, and menu handlers are attached once here rather than in
    /// Initialize, so a reload does not attach them a second time.
    /// </summary>
    protected override void OnStart(string[] args) {
      var assy = Assembly.GetExecutingAssembly();
      Version ver = assy.GetName().Version;
      EventLog.WriteEntry(string.Format("POS Online Ordering v{0} Integration Starting...", ver));
      SecurityHelper.EnableLatestTls();
      logger.Trace("CurrentDirectory: " + Environment.CurrentDirectory);
      logger.Trace("AppDomain BaseDirectory: " + AppDomain.CurrentDomain.BaseDirectory);

      // A service does not start in its own folder, so without this the relative "settings.js"
      // loaded in Initialize would be looked up elsewhere.
      Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
      
      if (!Settings.Instance.DisableAutoUpdates) {
        InitUpdates();
      }

      var location = assy.Location;
      configWatcher.Path = Path.GetDirectoryName(location);
      configWatcher.Filter = "settings.js";
      // LastWrite and Size are included so that saving over the existing file raises Changed, not
      // only creating or renaming it.
      configWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite);
      configWatcher.EnableRaisingEvents = true;
      // Editing settings.js re-runs the whole Initialize. A single save can raise Changed more
      // than once, on several threads; Initialize is synchronized, so those runs take turns.
      configWatcher.Changed += (sender, eventArgs) => Initialize();
      // Setup the event handler for Creates and Renames.  
      menuWatcher.Created += MenuUpdated;
      // Created, Changed and Renamed all route to MenuUpdated, so one copied-in file can trigger
      // it several times.
      menuWatcher.Changed += MenuUpdated;
      menuWatcher.Renamed += MenuUpdated;
      menuWatcher.Filter = "*.*";
      menuWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size;


      // The first load; later loads come only from the settings.js watcher.
      Initialize();
      EventLog.WriteEntry("POS Online Ordering Integration Started");
    }

    private void aldelo_OnError(object sender, OrderCreationEventArgs e) {
      EventLog.WriteEntry("Aldelo err: " + e.Message);
    }

    private void aldelo_OnMessage(object sender, OrderCreationEventArgs e) {
      EventLog.WriteEntry("Aldelo msg: " + e.Message);
    }
    
    /// <summary>
    /// Backend properties are set before its Initialize call, then AppLoaded reports the running
    /// app. If the backend is closing to install an update, no check is made and no timer is
    /// started.
    /// </summary>
    private void InitUpdates() {
      auBackend = new AutomaticUpdaterBackend {
          GUID = "odn-pos-integration-app",
          UpdateType = wyDay.Controls.UpdateType.Automatic,
          ServiceName = ServiceName
        };
      auBackend.ReadyToBeInstalled += auBackend_ReadyToBeInstalled;
      // Call Initialize() AFTER ALL PROPERTIES ARE SET!!!
      auBackend.Initialize();
      // NOTE: Don't call Initialized, it doesn't interact with the services in any way.
      auBackend.AppLoaded();


      if (!auBackend.ClosingForInstall) {
        CheckForUpdates();
        //check for updates every X minutes (X * 60 * 1000)
        updateTimer = new System.Timers.Timer(60 * 60 * 1000); //every hour
        updateTimer.Elapsed += (sender, args) => CheckForUpdates();
        updateTimer.Start();
      }
    }
    /// <summary>
    /// Forces a check only if the last one was more than five minutes ago and the backend is idle.
    /// For example, a restart two minutes after a check skips the immediate call, and the next
    /// chance comes when the hourly timer fires.
    /// </summary>
    private static void CheckForUpdates() {
      //wait 5 minutes
      if ((DateTime.Now - auBackend.LastCheckDate).TotalMinutes > 5) {
        if (auBackend.UpdateStepOn == wyDay.Controls.UpdateStepOn.Nothing) {
          auBackend.ForceCheckForUpdate();
        }
      }
    }

    private static void auBackend_ReadyToBeInstalled(object sender, EventArgs e) {
      // Installs only when the backend reports an update ready; other steps raising this event are
      // ignored.
      if (auBackend.UpdateStepOn == wyDay.Controls.UpdateStepOn.UpdateReadyToInstall) {
        //ask and install
        auBackend.InstallNow();
      }
    }

    //Define the event handlers.
    private void MenuUpdated(object sender, FileSystemEventArgs fileSystemEventArgs) {
      // Any path containing "Processed" is skipped, which covers the Processed folder this method
      // creates and the files in it. The match is on the whole path, so it also applies when the
      // watched directory's own path contains that word.
      if (fileSystemEventArgs.FullPath == null || fileSystemEventArgs.FullPath.Contains("Processed")) { return; }
      EventLog.WriteEntry("Found Menu: " + fileSystemEventArgs.FullPath);
      try {
        // Waits 10 seconds on the watcher's callback thread before touching the file. Each raised
        // event runs this method separately, so a later event for a file already moved fails in
        // ReadAllText and ends in the catch below.
        Thread.Sleep(10000);
        // positouch takes this branch only: nothing is uploaded and the file is not moved. The
        // second restaurant's updater gets false, and then the primary's gets true.
        if (Settings.Instance.PosType == "positouch" && dataUpdater != null) {
          // positouch doesn't need this part.
          if (!string.IsNullOrWhiteSpace(Settings.Instance.SecondRestaurantId)) {
            try {
              // just for second restaurant update the categories map
              var positouchSecond = secondDataUpdater as PositouchDataUpdater;
              if (positouchSecond != null)
                positouchSecond.UpdatePosMenu(fileSystemEventArgs.FullPath, false);

            } catch (Exception ex) {
              logger.ErrorException("Error updating POSitouch menu for second restaurant", ex);

            }
          }

          // but we want it to overwrite the global menu except for the hidden items..
          var positouch = dataUpdater as PositouchDataUpdater;
          if (positouch != null) positouch.UpdatePosMenu(fileSystemEventArgs.FullPath, true);

          return;
        }
        // first read the menu file
        var menuFileContent = File.ReadAllText(fileSystemEventArgs.FullPath);
        // A blank file is left where it is and is not moved to Processed.
        if (string.IsNullOrWhiteSpace(menuFileContent)) return;
        // Upload Menu
        menuUploader.RestaurantId = Settings.Instance.RestaurantId;
        menuUploader.SecretKey = Settings.Instance.Secret;
        menuUploader.UploadUnprocessedMenuDataToS3(menuFileContent);

        // The second restaurant gets the same menu content and the same Secret as the primary;
        // only the RestaurantId differs.
        if (!string.IsNullOrWhiteSpace(Settings.Instance.SecondRestaurantId)) {
          secondMenuUploader.RestaurantId = Settings.Instance.SecondRestaurantId;
          secondMenuUploader.SecretKey = Settings.Instance.Secret;
          secondMenuUploader.UploadUnprocessedMenuDataToS3(menuFileContent);
        }

        EventLog.WriteEntry("Finshed Uploading Menu: " + fileSystemEventArgs.FullPath);
        //Wait 5 seconds so the menu slurper has time to get the file
        Thread.Sleep(5000);
        //Move menu file to processed directory
        var processedDir = Path.GetDirectoryName(fileSystemEventArgs.FullPath);
        var processedDirPath = Path.Combine(processedDir, "Processed");
        if (!Directory.Exists(processedDirPath))
          Directory.CreateDirectory(processedDirPath);
        var processedPath = Path.Combine(processedDir, "Processed", fileSystemEventArgs.Name);
        // Picks a free name by numbering from 1. For example, if Processed/menu.xml exists, it
        // tries "menu (1).xml", then "menu (2).xml", and so on.
        var i = 1;
        while (File.Exists(processedPath)) {
          var extension = Path.GetExtension(fileSystemEventArgs.Name);
          var nameWithoutEx = Path.GetFileNameWithoutExtension(fileSystemEventArgs.Name);
          processedPath = Path.Combine(processedDir, "Processed", nameWithoutEx + " (" + i++ + ")" + extension);
        }
        EventLog.WriteEntry("Moving Menu: " + processedPath + " - File: " + fileSystemEventArgs.Name);

        // The move is the last step, so any failure earlier leaves the file in the watched
        // directory.
        File.Move(fileSystemEventArgs.FullPath, processedPath);
      }
      catch (Exception ex) {
        var message = "Error uploading menu: " + ex.Message + " Stack: " + ex.StackTrace;
        if (ex.InnerException != null) {
          message = message + " Inner Exception: " + ex.InnerException.Message + " Stack: " + ex.InnerException.StackTrace;
        }
        EventLog.WriteEntry(message);
      }
    }
    /// <summary>
    /// Per-restaurant counterpart of MenuUpdated; restaurantId is captured by the handler that
    /// Initialize attached to that restaurant's watcher. In the positouch branch only that
    /// restaurant's updater is called, with false, and the primary is not touched.
    /// </summary>
    private void AdditionalMenuUpdated(object sender, FileSystemEventArgs fileSystemEventArgs, string restaurantId) {
      if (fileSystemEventArgs.FullPath == null || fileSystemEventArgs.FullPath.Contains("Processed")) { return; }
      EventLog.WriteEntry("Found Menu: " + fileSystemEventArgs.FullPath);
      try {
        Thread.Sleep(10000);
        if (Settings.Instance.PosType == "positouch" && dataUpdater != null) {
          // positouch doesn't need this part.
          if (additionalDataUpdaters != null) {
            try {
              // just for second restaurant update the categories map
              var positouchSecond = additionalDataUpdaters[restaurantId] as PositouchDataUpdater;
              if (positouchSecond != null)
                positouchSecond.UpdatePosMenu(fileSystemEventArgs.FullPath, false);

            } catch (Exception ex) {
              logger.ErrorException("Error updating POSitouch menu for restaurant " + restaurantId, ex);

            }
          }

          return;
        }
        // first read the menu file
        var menuFileContent = File.ReadAllText(fileSystemEventArgs.FullPath);
        if (string.IsNullOrWhiteSpace(menuFileContent)) return;
        // Upload Menu

        if(Settings.Instance.AdditionalRestaurantSettings != null) {
          // Uses the first valid additional entry whose RestaurantId matches, with that entry's
          // own Secret. If none matches, nothing is uploaded, but the file is still reported as
          // finished and moved.
          foreach(var settings in Settings.Instance.AdditionalRestaurantSettings.Where(s => s.IsValid)) {
            if(settings.RestaurantId == restaurantId) {
              // A local uploader, separate from the field of the same name.
              var secondMenuUploader = new PosMenuUploader();
              secondMenuUploader.RestaurantId = settings.RestaurantId;
              secondMenuUploader.SecretKey = settings.Secret;
              secondMenuUploader.UploadUnprocessedMenuDataToS3(menuFileContent);
              break;
            }
          }
        }

        EventLog.WriteEntry("Finshed Uploading Menu: " + fileSystemEventArgs.FullPath);
        //Wait 5 seconds so the menu slurper has time to get the file
        Thread.Sleep(5000);
        //Move menu file to processed directory
        var processedDir = Path.GetDirectoryName(fileSystemEventArgs.FullPath);
        var processedDirPath = Path.Combine(processedDir, "Processed");
        if (!Directory.Exists(processedDirPath))
          Directory.CreateDirectory(processedDirPath);
        var processedPath = Path.Combine(processedDir, "Processed", fileSystemEventArgs.Name);
        var i = 1;
        while (File.Exists(processedPath)) {
          var extension = Path.GetExtension(fileSystemEventArgs.Name);
          var nameWithoutEx = Path.GetFileNameWithoutExtension(fileSystemEventArgs.Name);
          processedPath = Path.Combine(processedDir, "Processed", nameWithoutEx + " (" + i++ + ")" + extension);
        }
        EventLog.WriteEntry("Moving Menu: " + processedPath + " - File: " + fileSystemEventArgs.Name);

        File.Move(fileSystemEventArgs.FullPath, processedPath);
      }
      catch (Exception ex) {
        var message = "Error uploading menu: " + ex.Message + " Stack: " + ex.StackTrace;
        if (ex.InnerException != null) {
          message = message + " Inner Exception: " + ex.InnerException.Message + " Stack: " + ex.InnerException.StackTrace;
        }
        EventLog.WriteEntry(message);
      }
    }

    /// <summary>
    /// Synchronized locks on this instance, so the first load in OnStart and every reload run one
    /// after another. Settings are loaded and the menu watchers are reconfigured on every call. The
    /// order, data and timer objects are torn down and rebuilt only when the settings are valid;
    /// otherwise the ones from the last valid load stay in place.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void Initialize() {
      EventLog.WriteEntry("Initializing ordering integration service");

      Settings.Load("settings.js");

      if (string.IsNullOrWhiteSpace(Settings.Instance.MenuPath)) {
        // A blank MenuPath turns the primary menu watcher off; no other state changes.
        menuWatcher.EnableRaisingEvents = false;
      }
      else {
        menuWatcher.Path = Settings.Instance.MenuPath;
        menuWatcher.EnableRaisingEvents = true;
        EventLog.WriteEntry("Watching Menu Directory: " + Settings.Instance.MenuPath);
      }

      // The previous load's watchers are released before this load's take their place.
      foreach (var oldWatcher in additionalFileSystemWatchers.Values) oldWatcher.Dispose();
      additionalFileSystemWatchers.Clear();
      if (Settings.Instance.AdditionalRestaurantSettings != null) {
        // Each valid entry with a MenuPath gets its own watcher. The key is RestaurantId, so
        // repeated IDs make Add throw.
        foreach (var settings in Settings.Instance.AdditionalRestaurantSettings.Where(s => s.IsValid)) {
          if (!string.IsNullOrWhiteSpace(settings.MenuPath)) {
            var watcher = new FileSystemWatcher();
            watcher.Path = settings.MenuPath;
            watcher.EnableRaisingEvents = true;
            // Two handlers are needed because Renamed takes a RenamedEventHandler. Both capture
            // this iteration's settings, so each watcher reports its own restaurant.
            FileSystemEventHandler restaurantHandler = (s, e) => AdditionalMenuUpdated(s, e, settings.RestaurantId);
            RenamedEventHandler restaurantRenamedHandler = (s, e) => AdditionalMenuUpdated(s, e, settings.RestaurantId);
            watcher.Created += restaurantHandler;
            watcher.Changed += restaurantHandler;
            watcher.Renamed += restaurantRenamedHandler;
            watcher.Filter = "*.*";
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size;
            EventLog.WriteEntry("Watching Menu Directory: " + settings.MenuPath);
            additionalFileSystemWatchers.Add(settings.RestaurantId, watcher);
          }
        }
      }

      if (Settings.Instance.IsValid) {
        EventLog.WriteEntry("Using POS Type: " + Settings.Instance.PosType);        
        logger.Info("Using POS Type: " + Settings.Instance.PosType);
        // Old fetchers are stopped and old timers disposed before any replacement is created.
        DestroyServiceObjects();
        
        // The factory can return null; a null orderCreator is handled later by marking orders
        // processed without sending them to a POS.
        orderCreator = PosFactory.GetOrderCreator(Settings.Instance.RestaurantId, Settings.Instance.Secret);
        dataUpdater = PosFactory.GetDataUpdater(Settings.Instance.RestaurantId, Settings.Instance.Secret);

        if (orderCreator != null) {
          orderCreator.OnError += (sender, e) => EventLog.WriteEntry("OrderCreator Error: " + e.Message);
          orderCreator.OnMessage += (sender, e) => EventLog.WriteEntry("OrderCreator Message: " + e.Message);
        }
        else {
          logger.Info("The order creator is null, the configuration may be invalid.");
          EventLog.WriteEntry("The order creator is null, the configuration may be invalid.");
        }

        // The second and additional fetchers use the same "pos" argument and DeviceId; only the
        // restaurant ID and secret vary.
        fetcher = new SqsOrderFetcher(Settings.Instance.RestaurantId, Settings.Instance.Secret, "pos", Settings.Instance.DeviceId);
        fetcher.OnFoundOrder += FetcherOnOnFoundOrder;
        fetcher.OnMessage += (sender, e) => {
          EventLog.WriteEntry("OrderFetcher Message: " + e.Message);
          logger.Trace("OrderFetcher Message: " + e.Message);
        };
        fetcher.StartProcessing();

        // The second restaurant shares Settings.Secret with the primary.
        if (!String.IsNullOrWhiteSpace(Settings.Instance.SecondRestaurantId)) {
          secondOrderCreator = PosFactory.GetOrderCreator(Settings.Instance.SecondRestaurantId, Settings.Instance.Secret);
          secondDataUpdater = PosFactory.GetDataUpdater(Settings.Instance.SecondRestaurantId, Settings.Instance.Secret);

          if (secondOrderCreator != null) {
            secondOrderCreator.OnError += (sender, e) => EventLog.WriteEntry("OrderCreator Error: " + e.Message);
            secondOrderCreator.OnMessage += (sender, e) => EventLog.WriteEntry("OrderCreator Message: " + e.Message);
          }
          else {
            EventLog.WriteEntry("The order creator (second restaurant) is null, the configuration may be invalid.");
          }

          secondFetcher = new SqsOrderFetcher(Settings.Instance.SecondRestaurantId, Settings.Instance.Secret, "pos",
              Settings.Instance.DeviceId);
          secondFetcher.OnFoundOrder += SecondRestaurantOnFoundOrder;
          secondFetcher.OnMessage += (sender, e) => {
            EventLog.WriteEntry("OrderFetcher Message: " + e.Message);
            logger.Trace("OrderFetcher Message: " + e.Message);
          };
          secondFetcher.StartProcessing();
        }

        if(Settings.Instance.AdditionalRestaurantSettings != null) {
          foreach (var restaurantSettings in Settings.Instance.AdditionalRestaurantSettings.Where(s => s.IsValid)) {
            // create new order creator and data updater here
            var orderCreator = PosFactory.GetOrderCreator(restaurantSettings.RestaurantId, restaurantSettings.Secret);
            var dataUpdater = PosFactory.GetDataUpdater(restaurantSettings.RestaurantId, restaurantSettings.Secret);

            // Null creators and updaters are stored too. A null creator makes
            // AdditionalRestaurantOnFoundOrder mark orders processed without a POS. A null updater
            // throws inside UpdatePosData's loop, where it is caught and logged.
            additionalOrderCreators.Add(restaurantSettings.RestaurantId, orderCreator);
            additionalDataUpdaters.Add(restaurantSettings.RestaurantId, dataUpdater);

            if(orderCreator != null) {
              orderCreator.OnError += (sender, e) => EventLog.WriteEntry("OrderCreator " + restaurantSettings.RestaurantId + " Error: " + e.Message);
              orderCreator.OnMessage += (sender, e) => EventLog.WriteEntry("OrderCreator " + restaurantSettings.RestaurantId + " Message: " + e.Message);
            } else {
              EventLog.WriteEntry("The order creator " + restaurantSettings.RestaurantId + " is null, the configuration may be invalid.");
            }

            // create a new order fetcher
            SqsOrderFetcher additionalFetcher = new SqsOrderFetcher(restaurantSettings.RestaurantId, restaurantSettings.Secret, "pos", Settings.Instance.DeviceId);
            additionalFetcher.OnFoundOrder += AdditionalRestaurantOnFoundOrder;
            additionalFetcher.OnMessage += (sender, e) =>
            {
              EventLog.WriteEntry("OrderFetcher " + restaurantSettings.RestaurantId + " Message: " + e.Message);
              logger.Trace("OrderFetcher " + restaurantSettings.RestaurantId + " Message: " + e.Message);
            };
            additionalFetcher.StartProcessing();
            additionalFetchers.Add(additionalFetcher);
          }
        }


        // start update timers only if a device instance is available
        if (dataUpdater != null) {
          EventLog.WriteEntry("Setting up POS data updates");
          // 180 * 60 * 1000 = 10,800,000 ms, three hours. System.Timers.Timer raises Elapsed on
          // pool threads, so a run that takes longer than that can overlap the next one.
          serviceTimer = new Timer(180*60*1000); //every 3hrs
          serviceTimer.Elapsed += (sender, args) => UpdatePosData();
          serviceTimer.Start();

          // update now
          try {
            // The first refresh runs on this thread while the Initialize lock is held, so a
            // settings reload waits for it.
            UpdatePosData();
          }
          catch (Exception ex) {
            EventLog.WriteEntry("Error updating POS data: " + ex.Message + " Trace: " + ex.StackTrace);
          }
        }

        // 60,000 ms. It starts on every valid load whatever the POS type; FrequentOperations
        // decides what, if anything, to do.
        frequentOperationTimer = new Timer(60 * 1000); //every 1 min
        frequentOperationTimer.Elapsed += (sender, args) => FrequentOperations();
        frequentOperationTimer.Start();

        EventLog.WriteEntry("Order processing started, output directory: " + Settings.Instance.OrdersPath);
      }
      else {
        EventLog.WriteEntry("Missing required setting, orders will not be processed.");
      }
    }

    /// <summary>
    /// Fetchers are stopped and timers are disposed. Creators and updaters are only dropped, and
    /// the additional collections are replaced with empty ones; the additional menu watchers,
    /// which Initialize has just made by then, are replaced by the next Initialize.
    /// </summary>
    private void DestroyServiceObjects() {
      if (fetcher != null) {
        fetcher.StopProcessing();
        fetcher = null;
      }

      if (secondFetcher != null) {
        secondFetcher.StopProcessing();
        secondFetcher = null;
      }

      if (orderCreator != null) {
        orderCreator = null;
      }

      if (dataUpdater != null) {
        dataUpdater = null;
      }

      if (secondOrderCreator != null) {
        secondOrderCreator = null;
      }

      if (secondDataUpdater != null) {
        secondDataUpdater = null;
      }

      if (additionalFetchers != null && additionalFetchers.Count > 0) {
        foreach (var fetcher in additionalFetchers) {
          fetcher.StopProcessing();
        }
        additionalFetchers = new List<SqsOrderFetcher>();
      }

      additionalOrderCreators = new Dictionary<string, IOrderCreator>();
      additionalDataUpdaters = new Dictionary<string, IDataUpdater>();

      // Only these two timers are handled here; updateTimer and the update backend carry on across
      // reloads and after OnStop.
      if (serviceTimer != null) {
        serviceTimer.Stop();
        serviceTimer.Dispose();
        serviceTimer = null;
      }

      if (frequentOperationTimer != null) {
        frequentOperationTimer.Stop();
        frequentOperationTimer.Dispose();
        frequentOperationTimer = null;
      }
    }

    /// <summary>
    /// Runs at most one block, chosen by PosType, and only when the primary orderCreator exists,
    /// even for the additional restaurants. micros3700 refreshes closed orders and then frequent
    /// data; microssimphony refreshes frequent data only; speedline works through the data updaters
    /// instead of the creators. Each block shares one try, so an exception from one restaurant
    /// skips the restaurants after it until the next minute.
    /// </summary>
    private void FrequentOperations() {
      if (orderCreator != null && Settings.Instance.PosType == "micros3700") {
        try {
          var micrComp = orderCreator as Micros3700OrderCreator;
          if (micrComp != null) {
            micrComp.UpdateClosedOrders();
            micrComp.UpdateFrequentData();
          }

          if(secondOrderCreator != null) {
            var micrCompSecond = secondOrderCreator as Micros3700OrderCreator;
            if(micrCompSecond != null) {
              micrCompSecond.UpdateClosedOrders();
              micrCompSecond.UpdateFrequentData();
            }
          }

          if(additionalOrderCreators != null) {
            foreach(var additionalCreator in additionalOrderCreators) {
              var microsComp = additionalCreator.Value as Micros3700OrderCreator;

              if(microsComp != null) {
                microsComp.UpdateClosedOrders();
                microsComp.UpdateFrequentData();
              }
            }
          }
        }
        catch (Exception ex) {
          logger.ErrorException("Error updating Micros closed checks", ex);

          EventLog.WriteEntry("Error updating Micros closed checks.  Message: " + ex.Message + " Stack: " + ex.StackTrace);
        }
      }

      if (orderCreator != null && Settings.Instance.PosType == "microssimphony") {
        try {
          var micrComp = orderCreator as MicrosSimphonyOrderCreator;
          if (micrComp != null) {
            micrComp.UpdateFrequentData();
          }

          if(secondOrderCreator != null) {
            var micrCompSecond = secondOrderCreator as MicrosSimphonyOrderCreator;

            if(micrCompSecond != null) {
              micrCompSecond.UpdateFrequentData();
            }
          }

          if(additionalOrderCreators != null) {
            foreach(var additionalCreator in additionalOrderCreators) {
              var microsComp = additionalCreator.Value as MicrosSimphonyOrderCreator;

              if(microsComp != null) {
                microsComp.UpdateFrequentData();
              }
            }
          }
        }
        catch (Exception ex) {
          logger.ErrorException("Error Update Frequent Data for Micros Simphony", ex);
          EventLog.WriteEntry("Error Update Frequent Data for Micros Simphony.  Message: " + ex.Message + " Stack: " + ex.StackTrace);
        }
      }

      if (orderCreator != null && Settings.Instance.PosType == "speedline") {
        try {
          var speedLineDataUpdater = dataUpdater as SpeedLineDataUpdater;
          if (speedLineDataUpdater != null) {
            speedLineDataUpdater.UpdateFrequentData();
          }

          if(secondOrderCreator != null) {
            var speedLineDataUpdaterSecond = secondDataUpdater as SpeedLineDataUpdater;

            if(speedLineDataUpdaterSecond != null) {
              speedLineDataUpdaterSecond.UpdateFrequentData();
            }
          }

          if(additionalDataUpdaters != null) {
            foreach(var additionalCreator in additionalDataUpdaters) {
              var additionalSpeedLineDataUpdater = additionalCreator.Value as SpeedLineDataUpdater;

              if(additionalSpeedLineDataUpdater != null) {
                additionalSpeedLineDataUpdater.UpdateFrequentData();
              }
            }
          }
        }
        catch (Exception ex) {
          // Unlike the other two blocks, a speedline failure is written to the NLog log only, not
          // the event log.
          logger.ErrorException("Error updating data", ex);
        }
      }
    }

    /// <summary>
    /// Refreshes the primary, the second and each additional updater, each in its own try, so one
    /// failing restaurant does not stop the rest. Called from the three-hour timer and once during
    /// Initialize.
    /// </summary>
    private void UpdatePosData() {
      if (dataUpdater != null) {
        EventLog.WriteEntry("Updating POS Data");
        try {
          dataUpdater.UpdatePosData();
        }
        catch (Exception ex) {
          EventLog.WriteEntry("Error updating POS data: " + ex.Message + " Trace: " + ex.StackTrace);
        }
      }
      else {
        EventLog.WriteEntry("DataUpdater is null, can't update POS data");
      }

      if (secondDataUpdater != null) {
        EventLog.WriteEntry("Updating POS Data");
        try {
          secondDataUpdater.UpdatePosData();
        }
        catch (Exception ex) {
          EventLog.WriteEntry("Error updating POS data: " + ex.Message + " Trace: " + ex.StackTrace);
        }
      }

      if(additionalDataUpdaters != null) {
        // This loop variable is a KeyValuePair that hides the field of the same name; the failure
        // message prints the updater object itself.
        foreach(var dataUpdater in additionalDataUpdaters) {
          EventLog.WriteEntry("Updating POS Data");
          try
          {
            dataUpdater.Value.UpdatePosData();
          }
          catch (Exception ex)
          {
            EventLog.WriteEntry("Error updating POS data: " + ex.Message + " Trace: " + ex.StackTrace + " For restaurant: " + dataUpdater.Value);
          }
        }
      }
    }

    /// <summary>
    /// Finds the creator by the order's own RestaurantId; an ID with no entry throws
    /// KeyNotFoundException. The sender is the fetcher that raised the event, and the order is
    /// marked processed through it.
    /// </summary>
    private void AdditionalRestaurantOnFoundOrder(object sender, OrderEventArgs orderEventArgs) {
      // get the proper order creator
      IOrderCreator orderCreator = additionalOrderCreators[orderEventArgs.Order.RestaurantId];

      OnFoundOrder(orderEventArgs, orderCreator, (SqsOrderFetcher)sender);
    }

    private void SecondRestaurantOnFoundOrder(object sender, OrderEventArgs orderEventArgs) {
      OnFoundOrder(orderEventArgs, secondOrderCreator, (SqsOrderFetcher)sender);
    }

    private void FetcherOnOnFoundOrder(object sender, OrderEventArgs orderEventArgs) {
      OnFoundOrder(orderEventArgs, orderCreator, (SqsOrderFetcher)sender);
    }

    /// <summary>
    /// Printing is started first and does not depend on the POS result. A null creator marks the
    /// order processed at once, so it is not sent to any POS. With a creator, the order is marked
    /// processed only when ProcessOrder returns true. After that, a non-blank PosId is recorded
    /// through CommonDataUpdater.
    /// </summary>
    private void OnFoundOrder(OrderEventArgs orderEventArgs, IOrderCreator orderCreator, SqsOrderFetcher fetcher) {
      logger.Debug("Found new order: " + orderEventArgs.Order.Id);

      EventLog.WriteEntry("Found new order: " + orderEventArgs.Order.Id);

      if (!orderEventArgs.Order.IsTest && Settings.Instance.IsPrinterEnabled) {
        EventLog.WriteEntry("Printing order, primary: " + Settings.Instance.PrinterName + " Secondary: " +
                            Settings.Instance.SecondPrinterName);

        // The print thread sleeps 30 seconds and only then reads Settings.Instance, so a reload
        // during that wait prints with the new printer settings.
        var thread = new Thread(() => {
          Thread.Sleep(30000);
          PrintOrder(Settings.Instance, orderEventArgs.Order);
        });
        // The apartment state must be set before Start; it cannot be changed on a running thread.
        thread.ApartmentState = ApartmentState.STA;
        thread.Start();
      }

      if (orderCreator == null) {
        logger.Debug("POS is not enabled, so we aren't sending this order to a POS.");
        EventLog.WriteEntry("POS is not enabled, so we aren't sending this order to a POS.");
        fetcher.MarkOrderAsProcessed(orderEventArgs.Order.Id);
      }
      else {
        logger.Debug("Using order creator: " + orderCreator);
        EventLog.WriteEntry("Using order creator: " + orderCreator);
      }

      if (orderCreator != null && orderCreator.ProcessOrder(orderEventArgs.Order)) {
        logger.Debug("Marking order as processed: " + orderEventArgs.Order.Id);
        EventLog.WriteEntry("Marking order as processed: " + orderEventArgs.Order.Id);
        fetcher.MarkOrderAsProcessed(orderEventArgs.Order.Id);
        if (!string.IsNullOrWhiteSpace(orderEventArgs.Order.PosId)) {
          CommonDataUpdater.SetPosId(orderEventArgs.Order, orderEventArgs.Order.PosId);
        }
      }
      else {
        logger.Trace("Skipping order; orderCreator is null or ProcessOrder was not successful.  ID: " + orderEventArgs.Order.Id);
      }
    }

    // Printing methods
    private void PrintOrder(Settings settings, Order order) {
      // Tries up to five outputs in this order: the named first and second printers, then serial
      // ports 1 to 3. Each one is skipped when its setting is blank. The named printers share
      // Copies, FontSize and margins but have their own text mode and header and footer commands;
      // the serial ones get only Copies and the trimmed port name. An exception ends the run for
      // the outputs after it.
      if (!string.IsNullOrWhiteSpace(settings.PrinterName)) {
        var printer = new OrderPrinter {
          PrinterName = settings.PrinterName,
          Copies = settings.Copies,
          FontSize = settings.FontSize,
          SinglePrintJob = false,
          IsTextOnly = settings.TextModePrint,
          PrintStartCommands = settings.FirstHeaderCommands,
          PrintEndCommands = settings.FirstFooterCommands
        };
        // default minimal margins for thermal printers, convert to double
        printer.SetThickness(settings.LeftMargin, settings.TopMargin, settings.RightMargin, settings.BottomMargin);
        printer.Print(order);
      }

      if (!string.IsNullOrWhiteSpace(settings.SecondPrinterName)) {
        var printer = new OrderPrinter {
          PrinterName = settings.SecondPrinterName,
          Copies = settings.Copies,
          FontSize = settings.FontSize,
          SinglePrintJob = false,
          IsTextOnly = settings.SecondTextModePrint,
          PrintStartCommands = settings.SecondHeaderCommands,
          PrintEndCommands = settings.SecondFooterCommands
        };
        // default minimal margins for thermal printers, convert to double
        printer.SetThickness(settings.LeftMargin, settings.TopMargin, settings.RightMargin, settings.BottomMargin);
        printer.Print(order);
      }

      // Serial Printing
      if (!string.IsNullOrWhiteSpace(settings.SerialPrinterPort1)) {
        var printer = new OrderPrinter {Copies = settings.Copies, SerialDevice = settings.SerialPrinterPort1.Trim()};
        printer.Print(order);
      }

      if (!string.IsNullOrWhiteSpace(settings.SerialPrinterPort2)) {
        var printer = new OrderPrinter {Copies = settings.Copies, SerialDevice = settings.SerialPrinterPort2.Trim()};
        printer.Print(order);
      }

      if (!string.IsNullOrWhiteSpace(settings.SerialPrinterPort3)) {
        var printer = new OrderPrinter {Copies = settings.Copies, SerialDevice = settings.SerialPrinterPort3.Trim()};
        printer.Print(order);
      }
    }

    /// <summary>
    /// Only what DestroyServiceObjects handles is released; the watchers and the update timer are
    /// left as they are.
    /// </summary>
    protected override void OnStop() {
      //Clean up
      DestroyServiceObjects();
      EventLog.WriteEntry("POS Online Ordering Integration Stopped");
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// ServiceName is also the name given to the updater backend in InitUpdates.
    /// </summary>
    private void InitializeComponent() {
      this.ServiceName = "OrderingService";
    }
  }
}
