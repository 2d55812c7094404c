/*
 * Reads the Aldelo menu and employee list through AldeloOrderCreator and hands each to one shared
 * PosMenuUploader, after giving it the restaurant id and secret from the global Settings. The menu
 * goes first. A null result from either query is only traced, and that upload is skipped. Any
 * exception ends the whole run and is logged, so a failure in the menu step also skips the
 * employee step.
 */
namespace CalvoLin.POS.Aldelo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core;
    using NLog;

    public class AldeloDataUpdater : IDataUpdater
    {
        public void UpdatePosData()
        {
            try
            {
                menuUploader.RestaurantId = Settings.Instance.RestaurantId;
                menuUploader.SecretKey = Settings.Instance.Secret;

                // MENU SECTION
                Dictionary<int, PosMenuCategory> categories = AldeloOrderCreator.GetMenu();

                if (categories != null)
                {
                    // Only the category values are uploaded; the integer keys of the dictionary
                    // are dropped.
                    var posCategories = categories.Select(c => c.Value).ToList();
                    menuUploader.UploadPosMenu(posCategories);
                }
                else
                {
                    logger.Trace("Aldelo menu was null, unable to upload.");
                }

                // EMPLOYEE SECTION
                IEnumerable<Tuple<int, string>> employees = AldeloOrderCreator.ListEmployees();
                if (employees != null)
                {
                    // Employee ids become string keys; two employees with the same id make
                    // ToDictionary throw, which ends in the catch below.
                    var emps = employees.ToDictionary(e => e.Item1.ToString(), e => e.Item2);
                    menuUploader.UploadAldeloEmployees(emps);
                }
                else
                {
                    logger.Trace("Aldelo employee results were null, unable to upload.");
                }
            }
            catch(Exception exc)
            {
                logger.ErrorException("Error updating Aldelo POS Data", exc);
            }
        }

        PosMenuUploader menuUploader = new PosMenuUploader();

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
