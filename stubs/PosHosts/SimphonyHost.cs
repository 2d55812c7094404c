// Stand-in for the MICROS Simphony EGateway (a POS server): numbers the checks posted to it, keeps them
// open, and answers configuration requests from a data file (one element a configuration type, holding
// its records), a page of MaxRecordCount records from StartIndex at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CalvoLin.MicrosSimphony.SimphonyPosAPIWebServiceReference;

namespace PosHosts
{
    class SimphonyHost
    {
        private readonly XElement config;
        private readonly Soap soap;
        private readonly List<int> openChecks = new List<int>();
        private int lastCheck;

        public SimphonyHost(string configFile)
        {
            config = XElement.Load(configFile);
            soap = new Soap("http://127.0.0.1:8080/EGateway/", "simphony", Handle);
        }

        public void Start()
        {
            soap.Start();
        }

        private static SimphonyPosApi_OperationalResult Success()
        {
            return new SimphonyPosApi_OperationalResult() { Success = true, ErrorCode = "0", ErrorMessage = "" };
        }

        private XElement Handle(XElement call)
        {
            switch (call.Name.LocalName)
            {
                case "PostTransactionEx":
                case "AddToExistingCheckEx":
                    var check = Soap.Read<SimphonyPosApi_GuestCheck>(call, "pGuestCheck");
                    if (call.Name.LocalName == "PostTransactionEx")
                    {
                        check.CheckNum = Interlocked.Increment(ref lastCheck);
                        check.CheckSeq = 5000 + check.CheckNum;
                        lock (openChecks)
                            openChecks.Add(check.CheckNum);
                    }
                    else if (!openChecks.Contains(check.CheckNum))
                    {
                        return Soap.Response(call, new[] { Soap.Write(call, "pGuestCheck", check) }
                            .Concat(new[] { Soap.Write(call, "pTotalsResponse", new SimphonyPosApi_TotalsResponse() { OperationalResult = new SimphonyPosApi_OperationalResult() { Success = false, ErrorCode = "1", ErrorMessage = "Check not found" } }) }).ToArray());
                    }
                    return Soap.Response(call, new[] { Soap.Write(call, "pGuestCheck", check) }
                        .Concat(Soap.Echo(call, "ppMenuItems", "ppComboMeals", "pServiceChg", "pSubTotalDiscount", "pTmedDetail"))
                        .Concat(new[] { Soap.Write(call, "pTotalsResponse", new SimphonyPosApi_TotalsResponse() { OperationalResult = Success() }) })
                        .Concat(Soap.Echo(call, "ppCheckPrintLines", "ppVoucherOutput")).ToArray());
                case "GetConfigurationInfoEx":
                    return Soap.Response(call, Soap.Write(call, "configInfoResponse", Configuration(Soap.Read<SimphonyPosApi_ConfigInfoRequest>(call, "configInfoRequest"))));
                case "GetOpenChecksByRVC":
                    SimphonyPosApi_CheckSummary[] summaries;
                    lock (openChecks)
                        summaries = openChecks.Select(c => new SimphonyPosApi_CheckSummary()).ToArray();
                    return Soap.Response(call, Soap.Write(call, "openChecks", new SimphonyPosApi_OpenChecks() { OperationalResult = Success(), CheckSummary = summaries }));
                // Any call other than these four throws here, whereas the real Simphony API offers
                // further operations.
                default:
                    throw new NotSupportedException(call.Name.LocalName + " is not served by this stand-in");
            }
        }

        private SimphonyPosApi_ConfigInfoResponse Configuration(SimphonyPosApi_ConfigInfoRequest request)
        {
            var response = new SimphonyPosApi_ConfigInfoResponse() { OperationalResult = Success() };
            foreach (var info in request.ConfigurationInfo ?? new SimphonyPosApi_ConfigInfo[0])
            {
                var records = (config.Element(info.ConfigurationInfoTypeID.ToString()) ?? new XElement("none")).Elements()
                    .Skip(Math.Max(0, info.StartIndex - 1)).Take(info.MaxRecordCount > 0 ? info.MaxRecordCount : int.MaxValue);
                var text = new XElement("ArrayOfRecords", records).ToString();
                switch (info.ConfigurationInfoTypeID)
                {
                    case EConfigurationInfoType.MENUITEMDEFINITIONS: response.MenuItemDefinitions = text; break;
                    case EConfigurationInfoType.FAMILYGROUP: response.FamilyGroups = text; break;
                    case EConfigurationInfoType.MENUITEMPRICE: response.MenuItemPrice = text; break;
                    case EConfigurationInfoType.MENUITEMCLASS: response.MenuItemClass = text; break;
                    case EConfigurationInfoType.MENULEVEL: response.MenuLevel = text; break;
                    case EConfigurationInfoType.MENUITEMSLU: response.MenuItemSlu = text; break;
                    case EConfigurationInfoType.MENUITEMMASTERS: response.MenuItemMasters = text; break;
                    case EConfigurationInfoType.SERVINGPERIODS: response.ServingPeriod = text; break;
                }
            }
            return response;
        }
    }
}
