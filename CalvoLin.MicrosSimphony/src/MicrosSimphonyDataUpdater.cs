/*
 * Pulls seven kinds of configuration from the POS as strings, gathers them under fixed keys,
 * serializes them to one JSON object and passes it to PosMenuUploader. The constructor copies the
 * restaurant id and secret onto the uploader and builds the POS interface from the same settings.
 * UpdatePosData then runs the seven fetches one after another before making a single upload call.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Collections.Generic;
using Newtonsoft.Json;
using CalvoLin.MicrosSimphony.SimphonyPosAPIWebServiceReference;
using CalvoLin.Core;
using NLog;

namespace CalvoLin.MicrosSimphony
{
    public class MicrosSimphonyDataUpdater : IDataUpdater
    {
        /// <summary>
        /// Both fields are set once in the constructor and reused by every UpdatePosData call.
        /// </summary>
        private PosMenuUploader menuUploader;
        private POSInterface posInterface;
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public MicrosSimphonyDataUpdater(MicrosSettings Settings)
        {
            menuUploader = new PosMenuUploader();
            menuUploader.RestaurantId = Settings.RestaurantId;
            menuUploader.SecretKey = Settings.Secret;

            // The POS interface is pointed at the loopback address, so the POS service is reached
            // on the same machine.
            posInterface = new POSInterface(Settings, "127.0.0.1");
        }

        public void UpdatePosData()
        {
            // Keys here become the property names of the uploaded JSON object, and a fetch that
            // returns null or an empty string is left out entirely rather than sent as an empty
            // value.
            var ConfigData = new Dictionary<String, String>();

            using (var wc = new WebClient())
            {
                logger.Trace("Getting menu item definations");
                // Each fetch pairs a configuration type with a name string, and the same
                // guard-then-add pattern repeats for the other six types.
                var MenuItemDefinitions = posInterface.GetConfiguration(EConfigurationInfoType.MENUITEMDEFINITIONS, "DbMenuItemDefinition");
                if (MenuItemDefinitions != null && MenuItemDefinitions.Length > 0)
                {
                    ConfigData.Add("menu_item_definitions", MenuItemDefinitions);
                }

                logger.Trace("Getting family groups");
                var FamilyGroups = posInterface.GetConfiguration(EConfigurationInfoType.FAMILYGROUP, "DbFamilyGroup");
                if (FamilyGroups != null && FamilyGroups.Length > 0)
                {
                    ConfigData.Add("family_groups", FamilyGroups);
                }

                logger.Trace("Getting menu item prices");
                var MenuItemPrices = posInterface.GetConfiguration(EConfigurationInfoType.MENUITEMPRICE, "DbMenuItemPrice");
                if (MenuItemPrices != null && MenuItemPrices.Length > 0)
                {
                    ConfigData.Add("menu_item_prices", MenuItemPrices);
                }

                logger.Trace("Getting menu item classes");
                var MenuItemClasses = posInterface.GetConfiguration(EConfigurationInfoType.MENUITEMCLASS, "DbMenuItemClass");
                if (MenuItemClasses != null && MenuItemClasses.Length > 0)
                {
                    ConfigData.Add("menu_item_classes", MenuItemClasses);
                }

                logger.Trace("Getting menu levels");
                var MenuLevels = posInterface.GetConfiguration(EConfigurationInfoType.MENULEVEL, "DbMenuLevel");
                if (MenuLevels != null && MenuLevels.Length > 0)
                {
                    ConfigData.Add("menu_levels", MenuLevels);
                }

                logger.Trace("Getting menu item SLU");
                var MenuItemSLU = posInterface.GetConfiguration(EConfigurationInfoType.MENUITEMSLU, "DbScreenLookup");
                if (MenuItemSLU != null && MenuItemSLU.Length > 0)
                {
                    ConfigData.Add("menu_item_slu", MenuItemSLU);
                }

                logger.Trace("Getting menu item masters");
                var MenuItemMasters = posInterface.GetConfiguration(EConfigurationInfoType.MENUITEMMASTERS, "DbMenuItemMaster");
                if (MenuItemMasters != null && MenuItemMasters.Length > 0)
                {
                    ConfigData.Add("menu_item_masters", MenuItemMasters);
                }

                // The values are strings, so each is written as an escaped JSON string:
                // {"family_groups":"..."} rather than as nested JSON.
                var ConfigDataJson = JsonConvert.SerializeObject(ConfigData);
                // The upload runs only after all seven fetches finish, so an exception in any
                // fetch means nothing is uploaded.
                menuUploader.UploadUnprocessedMenuDataToS3(ConfigDataJson);
            }
        }
    }
}
