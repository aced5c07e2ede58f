/*
 * Reward subtype that can look up one of its gifts by a level string.
 */
using UnityEngine;

namespace EltaDex.Economy {
    public class LevelReward : Reward {
        public LevelReward() {
        }

        public LevelReward(string itemID, string name, string desc) : base(itemID, name, desc) {
        }

        /// <summary>
        /// Scans in order and returns the first gift whose Level string equals the argument, so the
        /// earlier duplicate wins; returns null when none match.
        /// </summary>
        public RewardGift GetGiftForLevel(string level) {
            for (int i = 0; i < Gifts.Count; i++) {
                if(Gifts[i].Level == level) {
                    return Gifts[i];
                }
            }
            return null;
        }
    }
}
