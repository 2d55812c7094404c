// Stand-in for the automatic update service (wyDay.Controls.AutomaticUpdaterBackend): each check is
// recorded in autoupdate.log in the program's folder; there is never an update to install.
using System;
using System.IO;

namespace wyDay.Controls
{
    public enum UpdateType
    {
        Automatic
    }

    public enum UpdateStepOn
    {
        Nothing,
        UpdateReadyToInstall
    }

    public class AutomaticUpdaterBackend
    {
        public string GUID { get; set; }
        public UpdateType UpdateType { get; set; }
        public string ServiceName { get; set; }
        public bool ClosingForInstall { get; private set; }
        public DateTime LastCheckDate { get; private set; }
        public UpdateStepOn UpdateStepOn { get; private set; }

        public event EventHandler ReadyToBeInstalled;

        public void Initialize()
        {
            Record("initialize");
        }

        public void AppLoaded()
        {
        }

        /// <summary>
        /// wyDay's backend contacts the update server here; this stub only logs, so UpdateStepOn
        /// stays Nothing and ReadyToBeInstalled never fires.
        /// </summary>
        public void ForceCheckForUpdate()
        {
            LastCheckDate = DateTime.Now;
            Record("check: no update");
        }

        public void InstallNow()
        {
            Record("install: nothing to install");
        }

        private void Record(string what)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "autoupdate.log"),
                DateTime.Now.ToString("s") + " " + GUID + " " + ServiceName + " " + what + Environment.NewLine);
        }
    }
}
