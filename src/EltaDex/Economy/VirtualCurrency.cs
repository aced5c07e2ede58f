/*
 * Treats a currency as a virtual item whose balance is stored in Store under its ItemID; giving
 * adds to it and taking clamps at zero.
 */
using UnityEngine;

namespace EltaDex.Economy
{
	/// <summary>
        /// VirtualCurrency base class
        /// </summary>
        public class VirtualCurrency : VirtualItem
        {
            public VirtualCurrency() { }

            public override void Give(int amount)
            {
                Balance += amount;
            }

            /// <summary>
            /// Clamps rather than failing: a balance of 5 minus 8 becomes 0, with no error.
            /// </summary>
            public override void Take(int amount)
            {
                int newBalance = Balance - amount;
                if (newBalance < 0)
                    newBalance = 0;
                Balance = newBalance;
            }

            public int Balance
            {
                get
                {
                    return Store.GetItemBalance(ItemID);
                }
                set
                {
                    Store.SetItemBalance(ItemID, value);
                }
            }
        }
}
