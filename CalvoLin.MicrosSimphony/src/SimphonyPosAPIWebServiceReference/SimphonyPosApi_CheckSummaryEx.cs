namespace CalvoLin.MicrosSimphony.SimphonyPosAPIWebServiceReference
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://micros-hosting.com/EGateway/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SimphonyPosApi_CheckSummaryEx : SimphonyPosApi_CheckSummary {
        
        private SimphonyPosApi_KdsOrderStatus lastKnownKdsOrderStatusField;
        
        private SimphonyPosApi_KdsOrderStatus[] kdsOrderStatusHistoryField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public SimphonyPosApi_KdsOrderStatus LastKnownKdsOrderStatus {
            get {
                return this.lastKnownKdsOrderStatusField;
            }
            set {
                this.lastKnownKdsOrderStatusField = value;
                this.RaisePropertyChanged("LastKnownKdsOrderStatus");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public SimphonyPosApi_KdsOrderStatus[] KdsOrderStatusHistory {
            get {
                return this.kdsOrderStatusHistoryField;
            }
            set {
                this.kdsOrderStatusHistoryField = value;
                this.RaisePropertyChanged("KdsOrderStatusHistory");
            }
        }
    }
}
