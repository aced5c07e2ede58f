/*
 * Reward subtype with no added behaviour; both constructors pass straight to the base Reward.
 */
namespace EltaDex.Economy {

    public class ConsumableReward : Reward {
        public ConsumableReward() {
        }

        public ConsumableReward(string itemID, string name, string desc) : base(itemID, name, desc) {
        }
    }
}
