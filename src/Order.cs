namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Represents sorting order when retrieving entities.
    /// </summary>
    public class Order
    {
        /// <summary>
        /// Ascending direction.
        /// </summary>
        public const string Ascending = "Ascending";

        /// <summary>
        /// Descending direction.
        /// </summary>
        public const string Descending = "Descending";

        private string _propertyName;
        private string _direction;


        /// <summary>
        /// Creates a instance of <see cref="Order"/>.
        /// </summary>
        public Order()
        {
        }


        /// <summary>
        /// Creates a instance of <see cref="Order"/>.
        /// </summary>
        /// <param name="propertyName"> The property name.</param>
        /// <param name="direction"> The sort direction.</param>
        public Order(string propertyName, string direction)
        {
            this.PropertyName = propertyName;
            this.Direction = direction;
        }


        /// <summary>
        /// The property name.
        /// </summary>
        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }


        /// <summary>
        /// The sort direction: <see cref="Order.Ascending"/>, <see cref="Order.Descending"/>.
        /// </summary>
        public string Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }


        /// <summary>
        /// Converts the value of the current <see cref="Order"/> object to its equivalent string representation. 
        /// </summary>
        /// <returns> The string representation of the value of this instance. </returns>
        public override string ToString()
        {
            // Gives "Order:Name:Ascending" for new Order("Name", Order.Ascending).
            return "Order:" + this.PropertyName + ":" + this.Direction; 
        }
    }
}
