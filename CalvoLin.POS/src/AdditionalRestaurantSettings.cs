/*
 * Holds the id, secret and three file paths for one extra restaurant, beyond the main one in
 * Settings. Each setter stores the value and then raises PropertyChanged with that property's
 * name, even when the value is unchanged. Settings.Load deserializes a list of these and indexes
 * it by RestaurantId, and Settings.GetSecret reads Secret from that index.
 */
namespace CalvoLin.POS
{
    using System.ComponentModel;

    public class AdditionalRestaurantSettings : INotifyPropertyChanged
    {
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
                this.OnPropertyChanged("RestaurantId");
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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached; the string passed has to
        /// match the property name exactly for listeners that match on it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True only when both RestaurantId and Secret hold non-whitespace text; the three paths
        /// are not checked, so an entry with a blank OrdersPath still counts as valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.RestaurantId) && !string.IsNullOrWhiteSpace(this.Secret);
            }
        }
    }
}
