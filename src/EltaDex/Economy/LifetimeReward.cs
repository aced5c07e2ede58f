/*
 * Reward subtype whose Claim succeeds only once; any later call logs an error and returns false.
 */
using UnityEngine;

namespace EltaDex.Economy {
    public class LifetimeReward : Reward {
        public LifetimeReward() {
        }

        public LifetimeReward(string itemID, string name, string desc) : base(itemID, name, desc) {
        }

        public override bool Claim() {
            // ClaimCount is raised only on a successful claim, so after the first claim it stays
            // at 1 and every later call fails here.
            if(ClaimCount > 0) {
                Debug.LogError("Lifetime Reward: " + ItemID + " can not be Claimed more than once");
                return false;
            }
            ClaimCount++;
            return true;
        }
    }
}
