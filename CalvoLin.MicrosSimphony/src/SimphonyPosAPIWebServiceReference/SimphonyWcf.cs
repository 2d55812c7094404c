namespace CalvoLin.MicrosSimphony.SimphonyPosAPIWebServiceReference {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    public class SimphonyPosApi_TotalsResponseEx : SimphonyPosApi_TotalsResponse {
        
        private CheckTaxDataPerRate[] checkTaxDataPerRateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public CheckTaxDataPerRate[] CheckTaxDataPerRate {
            get {
                return this.checkTaxDataPerRateField;
            }
            set {
                this.checkTaxDataPerRateField = value;
                this.RaisePropertyChanged("CheckTaxDataPerRate");
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    public enum EAccountDataSource {
        
        /// <remarks/>
        SOURCE_UNDEFINED,
        
        /// <remarks/>
        MAGNETIC_STRIPE,
        
        /// <remarks/>
        RFID_TRACK_DATA_RULES,
        
        /// <remarks/>
        RFID_M_CHIP_RULES,
        
        /// <remarks/>
        MANUALLY_KEYED_TRACK_1_CAPABLE,
        
        /// <remarks/>
        MANUALLY_KEYED_TRACK_2_CAPABLE,
        
        /// <remarks/>
        MANUALLY_KEYED_NO_CARD_READER,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    public enum EAccountType {
        
        /// <remarks/>
        ACCOUNT_TYPE_UNDEFINED,
        
        /// <remarks/>
        CHECKING,
        
        /// <remarks/>
        SAVINGS,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    public enum EConfigurationInfoType {
        
        /// <remarks/>
        UNDEFINED,
        
        /// <remarks/>
        MENUITEMDEFINITIONS,
        
        /// <remarks/>
        MENUITEMPRICE,
        
        /// <remarks/>
        MENUITEMCLASS,
        
        /// <remarks/>
        SERVICECHARGE,
        
        /// <remarks/>
        DISCOUNTDEFINITIONS,
        
        /// <remarks/>
        TENDERMEDIA,
        
        /// <remarks/>
        ORDERTYPE,
        
        /// <remarks/>
        FAMILYGROUP,
        
        /// <remarks/>
        MAJORGROUP,
        
        /// <remarks/>
        REVENUECENTERPARAMETER,
        
        /// <remarks/>
        REVENUECENTERS,
        
        /// <remarks/>
        INTERFACES,
        
        /// <remarks/>
        MENUITEMMASTERS,
        
        /// <remarks/>
        SERVINGPERIODS,
        
        /// <remarks/>
        CURRENCY,
        
        /// <remarks/>
        VERSION,
        
        /// <remarks/>
        EMPLOYEES,
        
        /// <remarks/>
        TABLES,
        
        /// <remarks/>
        LANGUAGEINFORMATION,
        
        /// <remarks/>
        MENULEVEL,
        
        /// <remarks/>
        MENUITEMSLU,
        
        /// <remarks/>
        MAINMENULEVEL,
        
        /// <remarks/>
        SUBMENULEVEL,
        
        /// <remarks/>
        EVENTTYPES,
        
        /// <remarks/>
        EVENTSUBTYPES,
        
        /// <remarks/>
        EVENTDEFINITIONS,
        
        /// <remarks/>
        TAX,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    public enum EPaymentDirective {
        
        /// <remarks/>
        NO_E_PAYMENT,
        
        /// <remarks/>
        CREDIT_AUTHORIZE_ONLY,
        
        /// <remarks/>
        CREDIT_AUTHORIZE_AND_PAY,
        
        /// <remarks/>
        DEBIT_AUTHORIZE_ONLY,
        
        /// <remarks/>
        DEBIT_AUTHORIZE_AND_PAY,
        
        /// <remarks/>
        STORED_VALUE_CARD_AUTHORIZE,
        
        /// <remarks/>
        STORED_VALUE_CARD_REDEEM,
        
        /// <remarks/>
        GET_DEBIT_CANCEL_VOUCHER,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://micros-hosting.com/EGateway/", ConfigurationName="SimphonyPosAPIWebServiceReference.SimphonyPosAPIWebSoap")]
    public interface SimphonyPosAPIWebSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/CalculateTransactionTotals", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void CalculateTransactionTotals(string vendorCode, ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pSvcCharge, ref SimphonyPosApi_Discount pSubtotalDiscount, int revenueCenter, short orderType, int employeeNumber, ref SimphonyPosApi_TotalsResponse pTotalsResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetConfigurationInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetConfigurationInfo(string vendorCode, int employeeObjectNum, int[] configurationInfoType, int revenueCenter, ref SimphonyPosApi_ConfigInfoResponse configInfoResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetConfigurationInfoEx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetConfigurationInfoEx(SimphonyPosApi_ConfigInfoRequest configInfoRequest, ref SimphonyPosApi_ConfigInfoResponse configInfoResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/PostTransactionEx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void PostTransactionEx(string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pServiceChg, ref SimphonyPosApi_Discount pSubTotalDiscount, ref SimphonyPosApi_TmedDetailItemEx pTmedDetail, ref SimphonyPosApi_TotalsResponse pTotalsResponse, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/AddToExistingCheckEx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void AddToExistingCheckEx(string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pServiceChg, ref SimphonyPosApi_Discount pSubTotalDiscount, ref SimphonyPosApi_TmedDetailItemEx pTmedDetail, ref SimphonyPosApi_TotalsResponse pTotalsResponse, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/VoidTransaction", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void VoidTransaction(string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/CheckPrintJobStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void CheckPrintJobStatus(string vendorCode, int ppJobId, ref SimphonyPrintApi_PrintJobStatus ppJobStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetPrintedCheck", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetPrintedCheck(string vendorCode, int CheckSeq, int EmplObjectnum, int TmedObjectNum, ref SimphonyPosApi_CheckPrintResponse ppCheckPrintLines);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetOpenChecks", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetOpenChecks(string vendorCode, int employeeObjectNum, ref SimphonyPosApi_OpenChecks openChecks);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetOpenChecksEx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetOpenChecksEx(string vendorCode, int employeeObjectNum, ref SimphonyPosApi_OpenChecks openChecks);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetOpenChecksByRVC", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetOpenChecksByRVC(string vendorCode, int employeeObjectNum, int revenueCenterObjectNum, ref SimphonyPosApi_OpenChecks openChecks);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetChecks", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetChecks(SimphonyPosApi_CheckRequest ppCheckFilter, ref SimphonyPosApi_CheckResponse ppChecksResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/GetCheckDetail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void GetCheckDetail(SimphonyPosApi_CheckDetailRequest ppCheckDetailFilter, ref SimphonyPosApi_CheckDetailResponse ppCheckDetailResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/CalculateTransactionTotalsEx", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void CalculateTransactionTotalsEx(ref SimphonyPosApi_MenuItemEx[] ppMenuItemsEx, ref SimphonyPosApi_ComboMealEx[] ppComboMealsEx, ref SimphonyPosApi_SvcChargeEx pSvcChargeEx, ref SimphonyPosApi_DiscountEx[] pSubTotalDiscountEx, int revenueCenterObjectNum, short orderType, int employeeObjectNum, int checkGuestcount, ref SimphonyPosApi_TotalsResponseEx pTotalsResponseEx);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/PostTransactionEx2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void PostTransactionEx2(ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItemEx[] ppMenuItemsEx, ref SimphonyPosApi_ComboMealEx[] ppComboMealsEx, ref SimphonyPosApi_SvcChargeEx pSvcChargeEx, ref SimphonyPosApi_DiscountEx[] pSubTotalDiscountEx, ref SimphonyPosApi_TmedDetailItemEx2[] pTmedDetailEx2, ref SimphonyPosApi_TotalsResponseEx pTotalsResponseEx, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput, SimphonyPosApi_Extensibility[] checkExtensibilityDetails);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://micros-hosting.com/EGateway/AddToExistingCheckEx2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void AddToExistingCheckEx2(ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItemEx[] ppMenuItemsEx, ref SimphonyPosApi_ComboMealEx[] ppComboMealsEx, ref SimphonyPosApi_SvcChargeEx pSvcChargeEx, ref SimphonyPosApi_DiscountEx[] pSubTotalDiscountEx, ref SimphonyPosApi_TmedDetailItemEx2 pTmedDetailEx3, ref SimphonyPosApi_TotalsResponseEx pTotalsResponseEx, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput, SimphonyPosApi_Extensibility[] checkExtensibilityDetails);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    public enum SimphonyPrintApi_Status {
        
        /// <remarks/>
        JobPending,
        
        /// <remarks/>
        JobComplete,
        
        /// <remarks/>
        JobAborted,
        
        /// <remarks/>
        JobSentToBackup,
        
        /// <remarks/>
        JobFailed,
        
        /// <remarks/>
        JobNotFound,
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SimphonyPosAPIWebSoapClient : System.ServiceModel.ClientBase<SimphonyPosAPIWebSoap>, SimphonyPosAPIWebSoap {
        
        public SimphonyPosAPIWebSoapClient() {
        }
        
        public SimphonyPosAPIWebSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SimphonyPosAPIWebSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SimphonyPosAPIWebSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SimphonyPosAPIWebSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void CalculateTransactionTotals(string vendorCode, ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pSvcCharge, ref SimphonyPosApi_Discount pSubtotalDiscount, int revenueCenter, short orderType, int employeeNumber, ref SimphonyPosApi_TotalsResponse pTotalsResponse) {
            base.Channel.CalculateTransactionTotals(vendorCode, ref ppMenuItems, ref ppComboMeals, ref pSvcCharge, ref pSubtotalDiscount, revenueCenter, orderType, employeeNumber, ref pTotalsResponse);
        }
        
        public void GetConfigurationInfo(string vendorCode, int employeeObjectNum, int[] configurationInfoType, int revenueCenter, ref SimphonyPosApi_ConfigInfoResponse configInfoResponse) {
            base.Channel.GetConfigurationInfo(vendorCode, employeeObjectNum, configurationInfoType, revenueCenter, ref configInfoResponse);
        }
        
        public void GetConfigurationInfoEx(SimphonyPosApi_ConfigInfoRequest configInfoRequest, ref SimphonyPosApi_ConfigInfoResponse configInfoResponse) {
            base.Channel.GetConfigurationInfoEx(configInfoRequest, ref configInfoResponse);
        }
        
        public void PostTransactionEx(string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pServiceChg, ref SimphonyPosApi_Discount pSubTotalDiscount, ref SimphonyPosApi_TmedDetailItemEx pTmedDetail, ref SimphonyPosApi_TotalsResponse pTotalsResponse, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput) {
            base.Channel.PostTransactionEx(vendorCode, ref pGuestCheck, ref ppMenuItems, ref ppComboMeals, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse, ref ppCheckPrintLines, ref ppVoucherOutput);
        }
        
        public void AddToExistingCheckEx(string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItem[] ppMenuItems, ref SimphonyPosApi_ComboMeal[] ppComboMeals, ref SimphonyPosApi_SvcCharge pServiceChg, ref SimphonyPosApi_Discount pSubTotalDiscount, ref SimphonyPosApi_TmedDetailItemEx pTmedDetail, ref SimphonyPosApi_TotalsResponse pTotalsResponse, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput) {
            base.Channel.AddToExistingCheckEx(vendorCode, ref pGuestCheck, ref ppMenuItems, ref ppComboMeals, ref pServiceChg, ref pSubTotalDiscount, ref pTmedDetail, ref pTotalsResponse, ref ppCheckPrintLines, ref ppVoucherOutput);
        }
        
        public void VoidTransaction(string vendorCode, ref SimphonyPosApi_GuestCheck pGuestCheck) {
            base.Channel.VoidTransaction(vendorCode, ref pGuestCheck);
        }
        
        public void CheckPrintJobStatus(string vendorCode, int ppJobId, ref SimphonyPrintApi_PrintJobStatus ppJobStatus) {
            base.Channel.CheckPrintJobStatus(vendorCode, ppJobId, ref ppJobStatus);
        }
        
        public void GetPrintedCheck(string vendorCode, int CheckSeq, int EmplObjectnum, int TmedObjectNum, ref SimphonyPosApi_CheckPrintResponse ppCheckPrintLines) {
            base.Channel.GetPrintedCheck(vendorCode, CheckSeq, EmplObjectnum, TmedObjectNum, ref ppCheckPrintLines);
        }
        
        public void GetOpenChecks(string vendorCode, int employeeObjectNum, ref SimphonyPosApi_OpenChecks openChecks) {
            base.Channel.GetOpenChecks(vendorCode, employeeObjectNum, ref openChecks);
        }
        
        public void GetOpenChecksEx(string vendorCode, int employeeObjectNum, ref SimphonyPosApi_OpenChecks openChecks) {
            base.Channel.GetOpenChecksEx(vendorCode, employeeObjectNum, ref openChecks);
        }
        
        public void GetOpenChecksByRVC(string vendorCode, int employeeObjectNum, int revenueCenterObjectNum, ref SimphonyPosApi_OpenChecks openChecks) {
            base.Channel.GetOpenChecksByRVC(vendorCode, employeeObjectNum, revenueCenterObjectNum, ref openChecks);
        }
        
        public void GetChecks(SimphonyPosApi_CheckRequest ppCheckFilter, ref SimphonyPosApi_CheckResponse ppChecksResponse) {
            base.Channel.GetChecks(ppCheckFilter, ref ppChecksResponse);
        }
        
        public void GetCheckDetail(SimphonyPosApi_CheckDetailRequest ppCheckDetailFilter, ref SimphonyPosApi_CheckDetailResponse ppCheckDetailResponse) {
            base.Channel.GetCheckDetail(ppCheckDetailFilter, ref ppCheckDetailResponse);
        }
        
        public void CalculateTransactionTotalsEx(ref SimphonyPosApi_MenuItemEx[] ppMenuItemsEx, ref SimphonyPosApi_ComboMealEx[] ppComboMealsEx, ref SimphonyPosApi_SvcChargeEx pSvcChargeEx, ref SimphonyPosApi_DiscountEx[] pSubTotalDiscountEx, int revenueCenterObjectNum, short orderType, int employeeObjectNum, int checkGuestcount, ref SimphonyPosApi_TotalsResponseEx pTotalsResponseEx) {
            base.Channel.CalculateTransactionTotalsEx(ref ppMenuItemsEx, ref ppComboMealsEx, ref pSvcChargeEx, ref pSubTotalDiscountEx, revenueCenterObjectNum, orderType, employeeObjectNum, checkGuestcount, ref pTotalsResponseEx);
        }
        
        public void PostTransactionEx2(ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItemEx[] ppMenuItemsEx, ref SimphonyPosApi_ComboMealEx[] ppComboMealsEx, ref SimphonyPosApi_SvcChargeEx pSvcChargeEx, ref SimphonyPosApi_DiscountEx[] pSubTotalDiscountEx, ref SimphonyPosApi_TmedDetailItemEx2[] pTmedDetailEx2, ref SimphonyPosApi_TotalsResponseEx pTotalsResponseEx, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput, SimphonyPosApi_Extensibility[] checkExtensibilityDetails) {
            base.Channel.PostTransactionEx2(ref pGuestCheck, ref ppMenuItemsEx, ref ppComboMealsEx, ref pSvcChargeEx, ref pSubTotalDiscountEx, ref pTmedDetailEx2, ref pTotalsResponseEx, ref ppCheckPrintLines, ref ppVoucherOutput, checkExtensibilityDetails);
        }
        
        public void AddToExistingCheckEx2(ref SimphonyPosApi_GuestCheck pGuestCheck, ref SimphonyPosApi_MenuItemEx[] ppMenuItemsEx, ref SimphonyPosApi_ComboMealEx[] ppComboMealsEx, ref SimphonyPosApi_SvcChargeEx pSvcChargeEx, ref SimphonyPosApi_DiscountEx[] pSubTotalDiscountEx, ref SimphonyPosApi_TmedDetailItemEx2 pTmedDetailEx3, ref SimphonyPosApi_TotalsResponseEx pTotalsResponseEx, ref string[] ppCheckPrintLines, ref string[] ppVoucherOutput, SimphonyPosApi_Extensibility[] checkExtensibilityDetails) {
            base.Channel.AddToExistingCheckEx2(ref pGuestCheck, ref ppMenuItemsEx, ref ppComboMealsEx, ref pSvcChargeEx, ref pSubTotalDiscountEx, ref pTmedDetailEx3, ref pTotalsResponseEx, ref ppCheckPrintLines, ref ppVoucherOutput, checkExtensibilityDetails);
        }
    }
}
