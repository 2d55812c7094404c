using System;

namespace CalvoLin.Micros3700 {
    internal enum PosApiTransactionType {
        PostTransaction = 0,
        PostTransactionEx = 1,
        AddToExistingCheck = 2,
    }
}

namespace CalvoLin.Micros3700.ResPosApi {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPrintAPI_PrintJobStatus {
        
        private ResPrintAPI_Status statusField;
        
        private string statusMsgField;
        
        private string systemStatusMsgField;
        
        /// <remarks/>
        public ResPrintAPI_Status Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string StatusMsg {
            get {
                return this.statusMsgField;
            }
            set {
                this.statusMsgField = value;
            }
        }
        
        /// <remarks/>
        public string SystemStatusMsg {
            get {
                return this.systemStatusMsgField;
            }
            set {
                this.systemStatusMsgField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_CheckSummary {
        
        private int checkSeqField;
        
        private int checkNumField;
        
        private int checkEmployeeObjectNumField;
        
        private int checkRevenueCenterObjectNumField;
        
        private int checkLastWorkstationOwnerField;
        
        private int checkCurrentlyOpenOnWorkstationField;
        
        private int checkTableObjectNumField;
        
        private short checkTableGroupField;
        
        private short checkOrderTypeField;
        
        private string checkIDField;
        
        private string checkTotalDueField;
        
        private System.DateTime checkLastServiceTimeField;
        
        private System.DateTime checkOpenTimeField;
        
        private System.DateTime checkAutoFireTimeField;
        
        private short checkInTrainingField;
        
        private short checkInsufficientBeverageField;
        
        private short checkTransferedToDriverField;
        
        private short checkIsDelayedOrderField;
        
        private short checkIsFutureOrderField;
        
        /// <remarks/>
        public int CheckSeq {
            get {
                return this.checkSeqField;
            }
            set {
                this.checkSeqField = value;
            }
        }
        
        /// <remarks/>
        public int CheckNum {
            get {
                return this.checkNumField;
            }
            set {
                this.checkNumField = value;
            }
        }
        
        /// <remarks/>
        public int CheckEmployeeObjectNum {
            get {
                return this.checkEmployeeObjectNumField;
            }
            set {
                this.checkEmployeeObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public int CheckRevenueCenterObjectNum {
            get {
                return this.checkRevenueCenterObjectNumField;
            }
            set {
                this.checkRevenueCenterObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public int CheckLastWorkstationOwner {
            get {
                return this.checkLastWorkstationOwnerField;
            }
            set {
                this.checkLastWorkstationOwnerField = value;
            }
        }
        
        /// <remarks/>
        public int CheckCurrentlyOpenOnWorkstation {
            get {
                return this.checkCurrentlyOpenOnWorkstationField;
            }
            set {
                this.checkCurrentlyOpenOnWorkstationField = value;
            }
        }
        
        /// <remarks/>
        public int CheckTableObjectNum {
            get {
                return this.checkTableObjectNumField;
            }
            set {
                this.checkTableObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public short CheckTableGroup {
            get {
                return this.checkTableGroupField;
            }
            set {
                this.checkTableGroupField = value;
            }
        }
        
        /// <remarks/>
        public short CheckOrderType {
            get {
                return this.checkOrderTypeField;
            }
            set {
                this.checkOrderTypeField = value;
            }
        }
        
        /// <remarks/>
        public string CheckID {
            get {
                return this.checkIDField;
            }
            set {
                this.checkIDField = value;
            }
        }
        
        /// <remarks/>
        public string CheckTotalDue {
            get {
                return this.checkTotalDueField;
            }
            set {
                this.checkTotalDueField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CheckLastServiceTime {
            get {
                return this.checkLastServiceTimeField;
            }
            set {
                this.checkLastServiceTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CheckOpenTime {
            get {
                return this.checkOpenTimeField;
            }
            set {
                this.checkOpenTimeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CheckAutoFireTime {
            get {
                return this.checkAutoFireTimeField;
            }
            set {
                this.checkAutoFireTimeField = value;
            }
        }
        
        /// <remarks/>
        public short CheckInTraining {
            get {
                return this.checkInTrainingField;
            }
            set {
                this.checkInTrainingField = value;
            }
        }
        
        /// <remarks/>
        public short CheckInsufficientBeverage {
            get {
                return this.checkInsufficientBeverageField;
            }
            set {
                this.checkInsufficientBeverageField = value;
            }
        }
        
        /// <remarks/>
        public short CheckTransferedToDriver {
            get {
                return this.checkTransferedToDriverField;
            }
            set {
                this.checkTransferedToDriverField = value;
            }
        }
        
        /// <remarks/>
        public short CheckIsDelayedOrder {
            get {
                return this.checkIsDelayedOrderField;
            }
            set {
                this.checkIsDelayedOrderField = value;
            }
        }
        
        /// <remarks/>
        public short CheckIsFutureOrder {
            get {
                return this.checkIsFutureOrderField;
            }
            set {
                this.checkIsFutureOrderField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.micros.com/RESPOS")]
    public enum ResPrintAPI_Status {
        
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_ComboMeal {
        
        private ResPosAPI_MenuItem comboMealMenuItemField;
        
        private int comboMealObjectNumField;
        
        private ResPosAPI_MenuItem comboMealMainItemField;
        
        private ResPosAPI_MenuItem[] sideItemsField;
        
        /// <remarks/>
        public ResPosAPI_MenuItem ComboMealMenuItem {
            get {
                return this.comboMealMenuItemField;
            }
            set {
                this.comboMealMenuItemField = value;
            }
        }
        
        /// <remarks/>
        public int ComboMealObjectNum {
            get {
                return this.comboMealObjectNumField;
            }
            set {
                this.comboMealObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public ResPosAPI_MenuItem ComboMealMainItem {
            get {
                return this.comboMealMainItemField;
            }
            set {
                this.comboMealMainItemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ResPosAPI_MenuItem[] SideItems {
            get {
                return this.sideItemsField;
            }
            set {
                this.sideItemsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_CreditCard {
        
        private string cCAcctNumberField;
        
        private System.DateTime cCExpirationDateField;
        
        private string cCAuthorizationCodeField;
        
        private System.DateTime cCStartDateField;
        
        private short cCIssueNumberField;
        
        private string cCTrack1DataField;
        
        private string cCTrack2DataField;
        
        private string cCTrack3DataField;
        
        private string cCBaseAmountField;
        
        private string cCTipAmountField;
        
        private string cCCVVNumberField;
        
        private string cCAddressVerificationField;
        
        /// <remarks/>
        public string CCAcctNumber {
            get {
                return this.cCAcctNumberField;
            }
            set {
                this.cCAcctNumberField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CCExpirationDate {
            get {
                return this.cCExpirationDateField;
            }
            set {
                this.cCExpirationDateField = value;
            }
        }
        
        /// <remarks/>
        public string CCAuthorizationCode {
            get {
                return this.cCAuthorizationCodeField;
            }
            set {
                this.cCAuthorizationCodeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime CCStartDate {
            get {
                return this.cCStartDateField;
            }
            set {
                this.cCStartDateField = value;
            }
        }
        
        /// <remarks/>
        public short CCIssueNumber {
            get {
                return this.cCIssueNumberField;
            }
            set {
                this.cCIssueNumberField = value;
            }
        }
        
        /// <remarks/>
        public string CCTrack1Data {
            get {
                return this.cCTrack1DataField;
            }
            set {
                this.cCTrack1DataField = value;
            }
        }
        
        /// <remarks/>
        public string CCTrack2Data {
            get {
                return this.cCTrack2DataField;
            }
            set {
                this.cCTrack2DataField = value;
            }
        }
        
        /// <remarks/>
        public string CCTrack3Data {
            get {
                return this.cCTrack3DataField;
            }
            set {
                this.cCTrack3DataField = value;
            }
        }
        
        /// <remarks/>
        public string CCBaseAmount {
            get {
                return this.cCBaseAmountField;
            }
            set {
                this.cCBaseAmountField = value;
            }
        }
        
        /// <remarks/>
        public string CCTipAmount {
            get {
                return this.cCTipAmountField;
            }
            set {
                this.cCTipAmountField = value;
            }
        }
        
        /// <remarks/>
        public string CCCVVNumber {
            get {
                return this.cCCVVNumberField;
            }
            set {
                this.cCCVVNumberField = value;
            }
        }
        
        /// <remarks/>
        public string CCAddressVerification {
            get {
                return this.cCAddressVerificationField;
            }
            set {
                this.cCAddressVerificationField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_Discount {
        
        private int discObjectNumField;
        
        private string discAmountOrPercentField;
        
        private string discReferenceField;
        
        /// <remarks/>
        public int DiscObjectNum {
            get {
                return this.discObjectNumField;
            }
            set {
                this.discObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public string DiscAmountOrPercent {
            get {
                return this.discAmountOrPercentField;
            }
            set {
                this.discAmountOrPercentField = value;
            }
        }
        
        /// <remarks/>
        public string DiscReference {
            get {
                return this.discReferenceField;
            }
            set {
                this.discReferenceField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_EPayment {
        
        private EPaymentDirective paymentCommandField;
        
        private EAccountDataSource accountDataSourceField;
        
        private EAccountType accountTypeField;
        
        private string acctNumberField;
        
        private System.DateTime expirationDateField;
        
        private string authorizationCodeField;
        
        private System.DateTime startDateField;
        
        private short issueNumberField;
        
        private string track1DataField;
        
        private string track2DataField;
        
        private string track3DataField;
        
        private string baseAmountField;
        
        private string tipAmountField;
        
        private string cashBackAmountField;
        
        private string keySerialNumField;
        
        private string deviceIdField;
        
        private string pinBlockField;
        
        private string cVVNumberField;
        
        private string addressVerificationField;
        
        private string interfaceNameField;
        
        private string svcResponseField;
        
        private string svcAccountTypeField;

        /// <remarks/>
        public EPaymentDirective PaymentCommand {
            get {
                return this.paymentCommandField;
            }
            set {
                this.paymentCommandField = value;
            }
        }

        /// <remarks/>
        public EAccountDataSource AccountDataSource {
            get {
                return this.accountDataSourceField;
            }
            set {
                this.accountDataSourceField = value;
            }
        }

        /// <remarks/>
        public EAccountType AccountType {
            get {
                return this.accountTypeField;
            }
            set {
                this.accountTypeField = value;
            }
        }

        /// <remarks/>
        public string AcctNumber {
            get {
                return this.acctNumberField;
            }
            set {
                this.acctNumberField = value;
            }
        }

        /// <remarks/>
        public System.DateTime ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }

        /// <remarks/>
        public string AuthorizationCode {
            get {
                return this.authorizationCodeField;
            }
            set {
                this.authorizationCodeField = value;
            }
        }

        /// <remarks/>
        public System.DateTime StartDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }

        /// <remarks/>
        public short IssueNumber {
            get {
                return this.issueNumberField;
            }
            set {
                this.issueNumberField = value;
            }
        }

        /// <remarks/>
        public string Track1Data {
            get {
                return this.track1DataField;
            }
            set {
                this.track1DataField = value;
            }
        }

        /// <remarks/>
        public string Track2Data {
            get {
                return this.track2DataField;
            }
            set {
                this.track2DataField = value;
            }
        }

        /// <remarks/>
        public string Track3Data {
            get {
                return this.track3DataField;
            }
            set {
                this.track3DataField = value;
            }
        }

        /// <remarks/>
        public string BaseAmount {
            get {
                return this.baseAmountField;
            }
            set {
                this.baseAmountField = value;
            }
        }

        /// <remarks/>
        public string TipAmount {
            get {
                return this.tipAmountField;
            }
            set {
                this.tipAmountField = value;
            }
        }

        /// <remarks/>
        public string CashBackAmount {
            get {
                return this.cashBackAmountField;
            }
            set {
                this.cashBackAmountField = value;
            }
        }

        /// <remarks/>
        public string KeySerialNum {
            get {
                return this.keySerialNumField;
            }
            set {
                this.keySerialNumField = value;
            }
        }

        /// <remarks/>
        public string DeviceId {
            get {
                return this.deviceIdField;
            }
            set {
                this.deviceIdField = value;
            }
        }

        /// <remarks/>
        public string PinBlock {
            get {
                return this.pinBlockField;
            }
            set {
                this.pinBlockField = value;
            }
        }

        /// <remarks/>
        public string CVVNumber {
            get {
                return this.cVVNumberField;
            }
            set {
                this.cVVNumberField = value;
            }
        }

        /// <remarks/>
        public string AddressVerification {
            get {
                return this.addressVerificationField;
            }
            set {
                this.addressVerificationField = value;
            }
        }

        /// <remarks/>
        public string InterfaceName {
            get {
                return this.interfaceNameField;
            }
            set {
                this.interfaceNameField = value;
            }
        }
        
        /// <remarks/>
        public string SvcResponse {
            get {
                return this.svcResponseField;
            }
            set {
                this.svcResponseField = value;
            }
        }
        
        /// <remarks/>
        public string SvcAccountType {
            get {
                return this.svcAccountTypeField;
            }
            set {
                this.svcAccountTypeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.micros.com/RESPOS")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.micros.com/RESPOS")]
    public enum EAccountType {
        
        /// <remarks/>
        ACCOUNT_TYPE_UNDEFINED,
        
        /// <remarks/>
        CHECKING,
        
        /// <remarks/>
        SAVINGS,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.micros.com/RESPOS")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_GuestCheck {
        
        private string checkIDField;
        
        private int checkTableObjectNumField;
        
        private int checkRevenueCenterObjectNumField;
        
        private short checkOrderTypeField;
        
        private int checkEmployeeObjectNumField;
        
        private int checkSeqField;
        
        private int checkNumField;
        
        private System.DateTime checkDateToFireField;
        
        private short checkGuestCountField;
        
        private string[] pCheckInfoLinesField;
        
        private int checkStatusBitsField;
        
        private int[] pPrintJobIdsField;
        
        /// <remarks/>
        public string CheckID {
            get {
                return this.checkIDField;
            }
            set {
                this.checkIDField = value;
            }
        }
        
        /// <remarks/>
        public int CheckTableObjectNum {
            get {
                return this.checkTableObjectNumField;
            }
            set {
                this.checkTableObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public int CheckRevenueCenterObjectNum {
            get {
                return this.checkRevenueCenterObjectNumField;
            }
            set {
                this.checkRevenueCenterObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public short CheckOrderType {
            get {
                return this.checkOrderTypeField;
            }
            set {
                this.checkOrderTypeField = value;
            }
        }
        
        /// <remarks/>
        public int CheckEmployeeObjectNum {
            get {
                return this.checkEmployeeObjectNumField;
            }
            set {
                this.checkEmployeeObjectNumField = value;
            }
        }

        /// <remarks/>
        public int CheckSeq {
            get {
                return this.checkSeqField;
            }
            set {
                this.checkSeqField = value;
            }
        }

        /// <remarks/>
        public int CheckNum {
            get {
                return this.checkNumField;
            }
            set {
                this.checkNumField = value;
            }
        }

        /// <remarks/>
        public System.DateTime CheckDateToFire {
            get {
                return this.checkDateToFireField;
            }
            set {
                this.checkDateToFireField = value;
            }
        }

        /// <remarks/>
        public short CheckGuestCount {
            get {
                return this.checkGuestCountField;
            }
            set {
                this.checkGuestCountField = value;
            }
        }

        /// <remarks/>
        public string[] pCheckInfoLines {
            get {
                return this.pCheckInfoLinesField;
            }
            set {
                this.pCheckInfoLinesField = value;
            }
        }

        /// <remarks/>
        public int CheckStatusBits {
            get {
                return this.checkStatusBitsField;
            }
            set {
                this.checkStatusBitsField = value;
            }
        }

        /// <remarks/>
        public int[] pPrintJobIds {
            get {
                return this.pPrintJobIdsField;
            }
            set {
                this.pPrintJobIdsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_MenuItem {
        
        private ResPosAPI_MenuItemDefinition menuItemField;
        
        private ResPosAPI_MenuItemDefinition[] condimentsField;
        
        /// <remarks/>
        public ResPosAPI_MenuItemDefinition MenuItem {
            get {
                return this.menuItemField;
            }
            set {
                this.menuItemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ResPosAPI_MenuItemDefinition[] Condiments {
            get {
                return this.condimentsField;
            }
            set {
                this.condimentsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_MenuItemDefinition {
        
        private int miObjectNumField;
        
        private int miMenuLevelField;
        
        private string miOverridePriceField;
        
        private string miWeightField;
        
        private string miReferenceField;
        
        private ResPosAPI_Discount itemDiscountField;
        
        /// <remarks/>
        public int MiObjectNum {
            get {
                return this.miObjectNumField;
            }
            set {
                this.miObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public int MiMenuLevel {
            get {
                return this.miMenuLevelField;
            }
            set {
                this.miMenuLevelField = value;
            }
        }
        
        /// <remarks/>
        public string MiOverridePrice {
            get {
                return this.miOverridePriceField;
            }
            set {
                this.miOverridePriceField = value;
            }
        }
        
        /// <remarks/>
        public string MiWeight {
            get {
                return this.miWeightField;
            }
            set {
                this.miWeightField = value;
            }
        }
        
        /// <remarks/>
        public string MiReference {
            get {
                return this.miReferenceField;
            }
            set {
                this.miReferenceField = value;
            }
        }
        
        /// <remarks/>
        public ResPosAPI_Discount ItemDiscount {
            get {
                return this.itemDiscountField;
            }
            set {
                this.itemDiscountField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_SvcCharge {
        
        private int svcChgObjectNumField;
        
        private string svcChgAmountOrPercentField;
        
        private string svcChgReferenceField;
        
        /// <remarks/>
        public int SvcChgObjectNum {
            get {
                return this.svcChgObjectNumField;
            }
            set {
                this.svcChgObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public string SvcChgAmountOrPercent {
            get {
                return this.svcChgAmountOrPercentField;
            }
            set {
                this.svcChgAmountOrPercentField = value;
            }
        }
        
        /// <remarks/>
        public string SvcChgReference {
            get {
                return this.svcChgReferenceField;
            }
            set {
                this.svcChgReferenceField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_TmedDetailItem {
        
        private int tmedObjectNumField;
        
        private string tmedPartialPaymentField;
        
        private string tmedReferenceField;
        
        private ResPosAPI_CreditCard tmedCreditCardField;
        
        /// <remarks/>
        public int TmedObjectNum {
            get {
                return this.tmedObjectNumField;
            }
            set {
                this.tmedObjectNumField = value;
            }
        }
        
        /// <remarks/>
        public string TmedPartialPayment {
            get {
                return this.tmedPartialPaymentField;
            }
            set {
                this.tmedPartialPaymentField = value;
            }
        }
        
        /// <remarks/>
        public string TmedReference {
            get {
                return this.tmedReferenceField;
            }
            set {
                this.tmedReferenceField = value;
            }
        }
        
        /// <remarks/>
        public ResPosAPI_CreditCard TmedCreditCard {
            get {
                return this.tmedCreditCardField;
            }
            set {
                this.tmedCreditCardField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_TmedDetailItemEx {
        
        private int tmedObjectNumField;
        
        private string tmedPartialPaymentField;
        
        private string tmedReferenceField;
        
        private ResPosAPI_EPayment tmedEPaymentField;

        /// <remarks/>
        public int TmedObjectNum {
            get {
                return this.tmedObjectNumField;
            }
            set {
                this.tmedObjectNumField = value;
            }
        }

        /// <remarks/>
        public string TmedPartialPayment {
            get {
                return this.tmedPartialPaymentField;
            }
            set {
                this.tmedPartialPaymentField = value;
            }
        }

        /// <remarks/>
        public string TmedReference {
            get {
                return this.tmedReferenceField;
            }
            set {
                this.tmedReferenceField = value;
            }
        }

        /// <remarks/>
        public ResPosAPI_EPayment TmedEPayment {
            get {
                return this.tmedEPaymentField;
            }
            set {
                this.tmedEPaymentField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(Namespace="http://schemas.micros.com/RESPOS")]
    public class ResPosAPI_TotalsResponse {
        
        private string totalsSubTotalField;
        
        private string totalsTaxTotalsField;
        
        private string totalsOtherTotalsField;
        
        private string totalsAutoSvcChgTotalsField;
        
        private string totalsTotalDueField;
        
        /// <remarks/>
        public string TotalsSubTotal {
            get {
                return this.totalsSubTotalField;
            }
            set {
                this.totalsSubTotalField = value;
            }
        }
        
        /// <remarks/>
        public string TotalsTaxTotals {
            get {
                return this.totalsTaxTotalsField;
            }
            set {
                this.totalsTaxTotalsField = value;
            }
        }
        
        /// <remarks/>
        public string TotalsOtherTotals {
            get {
                return this.totalsOtherTotalsField;
            }
            set {
                this.totalsOtherTotalsField = value;
            }
        }
        
        /// <remarks/>
        public string TotalsAutoSvcChgTotals {
            get {
                return this.totalsAutoSvcChgTotalsField;
            }
            set {
                this.totalsAutoSvcChgTotalsField = value;
            }
        }
        
        /// <remarks/>
        public string TotalsTotalDue {
            get {
                return this.totalsTotalDueField;
            }
            set {
                this.totalsTotalDueField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void GetOpenChecksCompletedEventHandler(object sender, GetOpenChecksCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void CheckPrintJobStatusCompletedEventHandler(object sender, CheckPrintJobStatusCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void GetPrintedCheckCompletedEventHandler(object sender, GetPrintedCheckCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void PostTransactionCompletedEventHandler(object sender, PostTransactionCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void PostTransactionExCompletedEventHandler(object sender, PostTransactionExCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void AddToExistingCheckCompletedEventHandler(object sender, AddToExistingCheckCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void CalculateTransactionTotalsCompletedEventHandler(object sender, CalculateTransactionTotalsCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void AddToExistingCheckExCompletedEventHandler(object sender, AddToExistingCheckExCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    public delegate void VoidTransactionCompletedEventHandler(object sender, VoidTransactionCompletedEventArgs e);
}
