/*
 * Carries the details of one order notification pop-up (the message, the order and security, the
 * order type and status, the match type, price or yield, amounts, and the text and title to show)
 * as plain settable properties. No property checks or transforms its value, so readers get back
 * exactly what was last set. Fields that were never set keep their defaults: 0 for numbers, null
 * for strings and nullable decimals.
 */
namespace GALVILOR.COMMON
{
    public class NotifPopUpModel
    {
        /// <summary>
        /// Plain integer with no range check; a model whose message number was never assigned
        /// reports 0, the same as one set to 0.
        /// </summary>
        private int messageNo;
        public int MessageNo
        {
            get { return messageNo; }
            set
            {
                messageNo = value;              
            }
        }
              
        private string side;
        public string Side
        {
            get { return side; }
            set
            {
                side = value;              
            }
        }
           
        private string securityName;
        public string SecurityName
        {
            get { return securityName; }
            set
            {
                securityName = value;              
            }
        }

        private int orderTypeID;
        public int OrderTypeID
        {
            get { return orderTypeID; }
            set { orderTypeID = value; }
        }

        private string orderTypeDesc;
        public string OrderTypeDesc
        {
            get { return orderTypeDesc; }
            set { orderTypeDesc = value; }
        }

        private int subOrderStatusID;
        public int SubOrderStatusID
        {
            get { return subOrderStatusID; }
            set { subOrderStatusID = value; }
        }

        private string subOrderStatusDesc;
        public string SubOrderStatusDesc
        {
            get { return subOrderStatusDesc; }
            set { subOrderStatusDesc = value; }
        }

        private int matchTypeId;
        public int MatchTypeId
        {
            get { return matchTypeId; }
            set { matchTypeId = value; }
        }

        /// <summary>
        /// Price and Yield are nullable, so either can stay null instead of defaulting to a
        /// misleading 0.
        /// </summary>
        private decimal? price;
        public decimal? Price
        {
            get { return price; }
            set { price = value; }
        }

        private decimal? yield;
        public decimal? Yield
        {
            get { return yield; }
            set { yield = value; }
        }

        private int priceConditionID;
        public int PriceConditionID
        {
            get { return priceConditionID; }
            set { priceConditionID = value; }
        }

        /// <summary>
        /// Amount and BalanceAmount are nullable as well, and nothing here links them, so the model
        /// does not keep the balance within the amount.
        /// </summary>
        private decimal? amount;
        public decimal? Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        private decimal? balanceAmount;
        public decimal? BalanceAmount
        {
            get { return balanceAmount; }
            set { balanceAmount = value; }
        }

        /// <summary>
        /// OrderNo is a long, unlike the int identifiers above, so order numbers beyond the int
        /// range fit without overflow.
        /// </summary>
        private long orderNo;
        public long OrderNo
        {
            get { return orderNo; }
            set { orderNo = value; }
        }

        private string popUpMsg;
        public string PopUpMsg
        {
            get { return popUpMsg; }
            set { popUpMsg = value; }
        }

        private string status;
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Tab_indc and Status_indc are plain integers with no range check; any value set is stored
        /// as given.
        /// </summary>
        private int tab_indc;
        public int Tab_indc
        {
            get { return tab_indc; }
            set { tab_indc = value; }
        }
              
        private int status_indc;
        public int Status_indc
        {
            get { return status_indc; }
            set { status_indc = value; }
        }
              
    }
}
